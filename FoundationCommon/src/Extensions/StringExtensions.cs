using System;
using System.Globalization;
using System.Net;
using System.Text;
using Foundation.Annotations;

namespace Foundation.Common.Extensions
{
    /// <summary>
    /// Extension methods over strings.
    /// </summary>
    public static class StringExtensions
    {
        /// <summary>
        /// Turns a Pascal or camel case name into snake case, starting at <paramref name="offset"/>
        /// (for example "MyEventName" gives "my_event_name").
        /// </summary>
        public static string ToSnakeCase([NotNull] this string value, int offset = 0)
        {
            Check.NotNull(value, nameof(value));

            var builder = new StringBuilder(value.Length + 8);
            for (var i = offset; i < value.Length; i++)
            {
                var c = value[i];
                if (char.IsUpper(c))
                {
                    // A word starts at an upper-case letter that follows a lower-case letter or
                    // digit, or that ends a run of capitals ("HTTPRequest" gives "http_request").
                    var previous = i > offset ? value[i - 1] : '\0';
                    var next = i + 1 < value.Length ? value[i + 1] : '\0';
                    if (i > offset && previous != '_' && (char.IsLower(previous) || char.IsDigit(previous) || (char.IsUpper(previous) && char.IsLower(next))))
                        builder.Append('_');

                    builder.Append(char.ToLower(c, CultureInfo.InvariantCulture));
                }
                else
                {
                    builder.Append(c);
                }
            }

            return builder.ToString();
        }

        /// <summary>
        /// Parses an IP address; gives <see langword="null"/> for an empty or invalid text.
        /// </summary>
        public static IPAddress? ToIPAddress([CanBeNull] this string? value)
        {
            return IPAddress.TryParse(value?.Trim() ?? string.Empty, out var address) ? address : null;
        }
        /// <summary>
        /// Gets whether the text is <see langword="null"/> or empty.
        /// </summary>
        public static bool IsNullOrEmpty([CanBeNull] this string? value) => string.IsNullOrEmpty(value);

        /// <summary>
        /// Gets the hash code of the text under <paramref name="comparisonType"/>, so that texts equal
        /// under that comparison have equal hash codes.
        /// </summary>
        public static int GetHashCode([NotNull] this string value, StringComparison comparisonType)
        {
            Check.NotNull(value, nameof(value));

            switch (comparisonType)
            {
                case StringComparison.CurrentCulture:
                    return StringComparer.CurrentCulture.GetHashCode(value);
                case StringComparison.CurrentCultureIgnoreCase:
                    return StringComparer.CurrentCultureIgnoreCase.GetHashCode(value);
                case StringComparison.InvariantCulture:
                    return StringComparer.InvariantCulture.GetHashCode(value);
                case StringComparison.InvariantCultureIgnoreCase:
                    return StringComparer.InvariantCultureIgnoreCase.GetHashCode(value);
                case StringComparison.Ordinal:
                    return StringComparer.Ordinal.GetHashCode(value);
                case StringComparison.OrdinalIgnoreCase:
                    return StringComparer.OrdinalIgnoreCase.GetHashCode(value);
                default:
                    throw new ArgumentOutOfRangeException(nameof(comparisonType), comparisonType, "Unknown string comparison.");
            }
        }
    }
}
