using System;
using System.Threading;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Common.Diagnostics;

namespace Foundation.Common.Threading
{
    /// <summary>
    /// Runs one piece of work on the thread pool on request, never twice at once. Requests made
    /// while a run is in progress are folded into one more run after it, so the work always sees
    /// the latest state without running once per request. Exceptions of a run are reported
    /// through <see cref="ExceptionPolicy"/>.
    /// </summary>
    public sealed class TaskRunner : IDisposable, IAsyncDisposable
    {
        private readonly Func<Task> _work;
        private readonly object _sync = new object();
        private Task _current = Task.CompletedTask;
        private Task? _next;
        private bool _running;
        private bool _disposed;

        public TaskRunner(Action work)
        {
            Check.NotNull(work, nameof(work));

            _work = () =>
            {
                work();
                return Task.CompletedTask;
            };
        }

        public TaskRunner(Func<Task> work)
        {
            _work = Check.NotNull(work, nameof(work));
        }

        /// <summary>
        /// Requests a run. The returned task completes when a run that started after this request
        /// has ended.
        /// </summary>
        public Task Run()
        {
            lock (_sync)
            {
                if (_disposed)
                {
                    throw new ObjectDisposedException(nameof(TaskRunner));
                }

                if (!_running)
                {
                    _running = true;
                    _current = Task.Run(RunLoopAsync);
                    return _current;
                }

                // One more run follows the current one; every request until it starts shares it.
                return _next ??= _current.ContinueWith(_ => { }, CancellationToken.None, TaskContinuationOptions.ExecuteSynchronously, TaskScheduler.Default);
            }
        }

        private async Task RunLoopAsync()
        {
            while (true)
            {
                try
                {
                    await _work().ConfigureAwait(false);
                }
                catch (Exception exception)
                {
                    ExceptionPolicy.ReportException(exception);
                }

                lock (_sync)
                {
                    if (_next == null || _disposed)
                    {
                        _next = null;
                        _running = false;
                        return;
                    }

                    _next = null;
                }
            }
        }

        /// <summary>Stops taking requests; a run in progress ends on its own.</summary>
        public void Dispose()
        {
            lock (_sync)
            {
                _disposed = true;
            }
        }

        /// <summary>Stops taking requests and waits for the run in progress to end.</summary>
        public async ValueTask DisposeAsync()
        {
            Task current;
            lock (_sync)
            {
                _disposed = true;
                current = _current;
            }

            await current.ConfigureAwait(false);
        }
    }
}
