using System;

namespace Foundation.Common.Extensions
{
    /// <summary>
    /// Extension methods over enumerations.
    /// </summary>
    public static class EnumExtensions
    {
        /// <summary>
        /// Gets whether every flag set in <paramref name="flags"/> is also set in <paramref name="value"/>.
        /// </summary>
        public static bool HasFlags<TEnum>(this TEnum value, TEnum flags)
            where TEnum : struct, Enum
        {
            var bits = Convert.ToUInt64(flags, System.Globalization.CultureInfo.InvariantCulture);
            return (Convert.ToUInt64(value, System.Globalization.CultureInfo.InvariantCulture) & bits) == bits;
        }
    }
}
