using System;
using System.Threading;
using Foundation.Annotations;
using Foundation.Common.Diagnostics;

namespace Foundation.Common.Threading
{
    /// <summary>
    /// An <see cref="ITimer"/> over <see cref="Timer"/> whose callback never runs after Dispose
    /// and whose exceptions are reported through <see cref="ExceptionPolicy"/> instead of ending
    /// the process.
    /// </summary>
    public sealed class TimerSafe : ITimer
    {
        private readonly object _sync = new object();
        private Timer? _timer;
        private Action? _callback;
        private bool _disposed;

        public void Initialize(Action callback)
        {
            Check.NotNull(callback, nameof(callback));

            lock (_sync)
            {
                if (_disposed)
                {
                    throw new ObjectDisposedException(nameof(TimerSafe));
                }

                if (_timer != null)
                {
                    throw new InvalidOperationException("The timer is already initialized.");
                }

                _callback = callback;
                // Created stopped; nothing fires until Change.
                _timer = new Timer(OnElapsed, null, Timeout.Infinite, Timeout.Infinite);
            }
        }

        public void Change(TimeSpan dueTime, TimeSpan period)
        {
            lock (_sync)
            {
                if (_disposed)
                {
                    // After Dispose, Change is ignored rather than throwing; before Initialize it
                    // throws.
                    return;
                }

                if (_timer == null)
                {
                    throw new InvalidOperationException("The timer is not initialized.");
                }

                _timer.Change(dueTime, period);
            }
        }

        private void OnElapsed(object? state)
        {
            Action? callback;
            lock (_sync)
            {
                // Read under the lock and invoked outside it, so a slow callback does not block
                // Change or Dispose.
                callback = _disposed ? null : _callback;
            }

            try
            {
                callback?.Invoke();
            }
            catch (Exception exception)
            {
                // An exception left on the timer's pool thread would end the process.
                ExceptionPolicy.ReportException(exception);
            }
        }

        public void Dispose()
        {
            lock (_sync)
            {
                if (_disposed)
                {
                    return;
                }

                // Set under the lock OnElapsed reads, so ticks that read it afterwards skip the
                // callback.
                _disposed = true;
                _timer?.Dispose();
            }
        }
    }
}
