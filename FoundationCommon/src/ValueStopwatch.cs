using System;
using System.Diagnostics;

namespace Foundation.Common
{
    /// <summary>
    /// Measures elapsed time without allocating, from the moment it was started.
    /// </summary>
    public readonly struct ValueStopwatch
    {
        private static readonly double TimestampToTicks = TimeSpan.TicksPerSecond / (double)Stopwatch.Frequency;

        private readonly long _startTimestamp;

        private ValueStopwatch(long startTimestamp)
        {
            _startTimestamp = startTimestamp;
        }

        /// <summary>
        /// Starts measuring.
        /// </summary>
        public static ValueStopwatch StartNew() => new ValueStopwatch(Stopwatch.GetTimestamp());

        /// <summary>
        /// Gets the time elapsed since the stopwatch was started.
        /// </summary>
        public TimeSpan Elapsed
        {
            get
            {
                if (_startTimestamp == 0)
                    throw new InvalidOperationException("The stopwatch was not started; use StartNew.");

                return new TimeSpan((long)((Stopwatch.GetTimestamp() - _startTimestamp) * TimestampToTicks));
            }
        }
    }
}
