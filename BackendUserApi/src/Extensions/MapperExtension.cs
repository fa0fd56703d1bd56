/*
 * Converts a Unix timestamp counted in milliseconds, not seconds, to a UTC DateTime, so 1000
 * yields one second past the epoch.
 */
using System;
using JetBrains.Annotations;

namespace Backend.UserApi.Extensions
{
    [PublicAPI]
    internal static class MapperExtension
    {
        internal static DateTime FromUnixTimestamp(this long timestamp)
        {
            return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(timestamp);
        }        
    }
}
