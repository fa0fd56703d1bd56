/*
 * Turns a user's email address, or failing that a space-separated name, into a first name whose
 * first character is upper case. Parsing and splitting follow the same steps as the abbreviation
 * converter. The user part of a valid address is split at dots, hyphens and underscores, and any
 * other input is split at spaces. GetFirstName keeps only the first part.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Net.Mail;
using System.Windows;
using System.Windows.Data;

namespace Suite.Client.Presentation.Views.Converters;

/// <summary>
///     Converts a user's email address to user's first name with capital letter.
/// </summary>
[ValueConversion (typeof (string), typeof (string))]
public class EmailNameConverter
    : IValueConverter
{
    /// <inheritdoc />
    public object Convert (
        object value,
        Type targetType,
        object parameter,
        CultureInfo culture
        )
    {
        if (value is not string input || string.IsNullOrEmpty (input))
        {
            return DependencyProperty.UnsetValue;
        }
        else
        {
            if (TryGetAccountName (input, out var address))
            {
                return GetFirstName (culture, address.Split (new[] { '.', '-', '_' }, StringSplitOptions.RemoveEmptyEntries));
            }
            else
            {
                var nameParts = input.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                return GetFirstName (culture, nameParts);
            }
        }

    }

    /// <inheritdoc />
    public object ConvertBack (
        object value,
        Type targetType,
        object parameter,
        CultureInfo culture
        )
    {
        throw new NotSupportedException ();
    }

    /// <summary>
    ///     Gets first name with its first char in upper case
    /// </summary>
    private static string GetFirstName (CultureInfo culture, params string[] names )
    {
        var name = string.Empty;

        if (names.Length != 0)
        {
            // Only the first character is changed, using the given culture, and the rest keeps its
            // case, so mcDonald gives McDonald.
            name = names[0] ?? "";
            if (name.Length > 0)
                return name.First ().ToString ().ToUpper (culture) + name.Substring (1);
        }

        // Reached only when there are no parts or the first part is empty, so this returns an
        // empty string.
        return name.ToUpper (culture);
    }

    /// <summary>
    ///     Gets user part of email
    /// </summary>
    private static bool TryGetAccountName (string email, out string account)
    {
        try
        {
            var address = new MailAddress (email);
            account = address.User;
            return true;
        }
        catch (FormatException)
        {
        }

        account = string.Empty;
        return false;
    }
}
