using System;

namespace Foundation.Common.Time
{
    /// <summary>Reads the system clock.</summary>
    public sealed class SystemCalendarTimeService : ICalendarTimeService
    {
        /// <summary>
        /// Now carries the machine's local offset; UtcNow always has offset zero.
        /// </summary>
        public DateTimeOffset GetCurrent() => DateTimeOffset.Now;

        public DateTimeOffset GetCurrentUtc() => DateTimeOffset.UtcNow;
    }
}
