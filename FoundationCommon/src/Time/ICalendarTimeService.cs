using System;

namespace Foundation.Common.Time
{
    /// <summary>The wall-clock time, behind an interface so that it can be read from one place.</summary>
    public interface ICalendarTimeService
    {
        /// <summary>The current time with the local offset.</summary>
        DateTimeOffset GetCurrent();

        /// <summary>The current time in UTC.</summary>
        DateTimeOffset GetCurrentUtc();
    }
}
