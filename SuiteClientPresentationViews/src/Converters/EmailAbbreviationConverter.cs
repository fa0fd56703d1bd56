/*
 * Turns a user's email address, or failing that a space-separated name, into an upper-case
 * abbreviation of at most two letters. Convert first tries to parse the input as a mail address.
 * On success it splits the user part at dots, hyphens and underscores; otherwise it splits the
 * whole input at spaces. GetAbbreviation then takes the first letter of the first two parts.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Net.Mail;
using System.Windows;
using System.Windows.Data;

namespace Suite.Client.Presentation.Views.Converters;

/// <summary>
///     Converts a user's email address to user's abbreviation.
/// </summary>
[ValueConversion (typeof (string), typeof (string))]
public class EmailAbbreviationConverter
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
                return GetAbbreviation (culture, address.Split (new[] { '.', '-', '_' }, StringSplitOptions.RemoveEmptyEntries));
            }
            else
            {
                // Input that is not a valid address, such as Anna Lee, ends up here and gives AL,
                // while a single word like Anna gives A.
                var nameParts = input.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                return GetAbbreviation (culture, nameParts);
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
    ///     Gets first chars of first two names of an array
    /// </summary>
    private static string GetAbbreviation(CultureInfo culture, params string[] names )
    {
        // With no parts, for example input made only of separators, the result stays empty.
        var result = string.Empty;

        if (names.Length > 1)
        {
            result = $"{names[0].FirstOrDefault ()}{names[1].FirstOrDefault()}";
        }
        else if (names.Length == 1)
        {
            result = $"{(names[0].FirstOrDefault ())}";
        }

        return result.ToUpper (culture);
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
