using System;

namespace Foundation.Common
{
    /// <summary>
    /// Clock readings and conversions between Unix time and dates.
    /// </summary>
    public static class Chrono
    {
        /// <summary>
        /// The start of Unix time, 1970-01-01 00:00:00 UTC.
        /// </summary>
        public static readonly DateTimeOffset UnixEpochOffsetUtc = new DateTimeOffset(1970, 1, 1, 0, 0, 0, TimeSpan.Zero);

        /// <summary>
        /// Gets the current time in UTC.
        /// </summary>
        public static DateTimeOffset UtcNow => DateTimeOffset.UtcNow;

        /// <summary>
        /// Converts seconds since the Unix epoch to a date.
        /// </summary>
        /// <returns><see langword="false"/> if the count is outside the range of <see cref="DateTimeOffset"/>.</returns>
        public static bool TryFromUnixTimeSeconds(long seconds, out DateTimeOffset value)
        {
            try
            {
                value = DateTimeOffset.FromUnixTimeSeconds(seconds);
                return true;
            }
            catch (ArgumentOutOfRangeException)
            {
                value = default;
                return false;
            }
        }

        /// <summary>
        /// Converts milliseconds since the Unix epoch to a date.
        /// </summary>
        /// <returns><see langword="false"/> if the count is outside the range of <see cref="DateTimeOffset"/>.</returns>
        public static bool TryFromUnixTimeMilliseconds(long milliseconds, out DateTimeOffset value)
        {
            try
            {
                value = DateTimeOffset.FromUnixTimeMilliseconds(milliseconds);
                return true;
            }
            catch (ArgumentOutOfRangeException)
            {
                value = default;
                return false;
            }
        }

        /// <summary>
        /// Converts a date to milliseconds since the Unix epoch; a date of unspecified kind counts as UTC.
        /// </summary>
        public static long ToUnixTimeMilliseconds(DateTime value)
        {
            var utc = value.Kind == DateTimeKind.Local ? value.ToUniversalTime() : DateTime.SpecifyKind(value, DateTimeKind.Utc);
            return new DateTimeOffset(utc).ToUnixTimeMilliseconds();
        }
    }
}
