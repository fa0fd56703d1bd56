/*
 * Converts a DateTime to whole milliseconds since the Unix epoch, converting to UTC first so that
 * local and UTC values of the same instant give the same number; sub-millisecond ticks are
 * dropped.
 */
using System;

namespace Foundation.Installer.Common.Extensions
{
    public static class DateTimeExtensions
    {
        private const long UnixEpochTicks = 621355968000000000L;

        private const long UnixEpochMilliseconds = UnixEpochTicks / TimeSpan.TicksPerMillisecond;

        public static long ToUnixTimeMilliseconds(this DateTime value)
        {
            return value.ToUniversalTime().Ticks / TimeSpan.TicksPerMillisecond - UnixEpochMilliseconds;
        }
    }
}
