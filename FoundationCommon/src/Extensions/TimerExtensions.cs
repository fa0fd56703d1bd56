using System.Threading;
using Foundation.Annotations;

namespace Foundation.Common.Extensions
{
    /// <summary>
    /// Extension methods over timers.
    /// </summary>
    public static class TimerExtensions
    {
        /// <summary>
        /// Disposes the timer and waits until the callbacks already running have returned, so none
        /// runs after this. Must not be called from the timer's own callback.
        /// </summary>
        public static void DisposeAndWait([NotNull] this Timer timer)
        {
            Check.NotNull(timer, nameof(timer));

            using (var done = new ManualResetEvent(false))
            {
                // False when the timer was disposed already: nothing is left to wait for.
                if (timer.Dispose(done))
                {
                    done.WaitOne();
                }
            }
        }
    }
}
