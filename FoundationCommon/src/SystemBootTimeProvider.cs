using System;
using System.Runtime.InteropServices;

namespace Foundation.Common
{
    /// <summary>
    /// Computes the boot time from the time the system has been running.
    /// </summary>
    public sealed class SystemBootTimeProvider : ISystemBootTimeProvider
    {
        /// <inheritdoc />
        public DateTimeOffset GetBootTime()
        {
            return DateTimeOffset.Now - GetUptime();
        }

        private static TimeSpan GetUptime()
        {
            try
            {
                return TimeSpan.FromMilliseconds(GetTickCount64());
            }
            catch (Exception e) when (e is DllNotFoundException || e is EntryPointNotFoundException)
            {
                // Without kernel32 (Mono elsewhere than Windows) the 32-bit tick count, also counted
                // from boot, is used; it wraps after 49.7 days.
                return TimeSpan.FromMilliseconds(unchecked((uint)Environment.TickCount));
            }
        }

        [DllImport("kernel32.dll")]
        private static extern ulong GetTickCount64();
    }
}
