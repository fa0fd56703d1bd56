using System;
using System.Threading;
using Foundation.Annotations;
using Foundation.Common.Diagnostics;

namespace Foundation.Common.Time
{
    /// <summary>
    /// Runs an action once the calls to <see cref="Invoke"/> have stopped for a while: each call
    /// restarts the wait, and the action receives how many calls it stands for. An exception of
    /// the action is reported through <see cref="ExceptionPolicy"/>.
    /// </summary>
    public sealed class DebounceAction : IDisposable
    {
        private readonly Action<int> _action;
        private readonly TimeSpan _delay;
        private readonly object _sync = new object();
        private readonly Timer _timer;
        private int _count;
        private bool _disposed;

        private DebounceAction(Action<int> action, TimeSpan delay)
        {
            _action = action;
            _delay = delay;
            _timer = new Timer(OnElapsed, null, Timeout.Infinite, Timeout.Infinite);
        }

        public static DebounceAction Create(Action<int> action, TimeSpan delay)
        {
            return new DebounceAction(Check.NotNull(action, nameof(action)), delay);
        }

        public void Invoke()
        {
            lock (_sync)
            {
                if (_disposed)
                {
                    return;
                }

                _count++;
                _timer.Change(_delay, Timeout.InfiniteTimeSpan);
            }
        }

        private void OnElapsed(object? state)
        {
            int count;
            lock (_sync)
            {
                if (_disposed || _count == 0)
                {
                    return;
                }

                count = _count;
                _count = 0;
            }

            try
            {
                _action(count);
            }
            catch (Exception exception)
            {
                ExceptionPolicy.ReportException(exception);
            }
        }

        /// <summary>Drops the calls still waiting; the action does not run for them.</summary>
        public void Dispose()
        {
            lock (_sync)
            {
                if (_disposed)
                {
                    return;
                }

                _disposed = true;
                _timer.Dispose();
            }
        }
    }
}
