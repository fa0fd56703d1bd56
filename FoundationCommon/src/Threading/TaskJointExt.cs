using System;
using System.Threading;
using System.Threading.Tasks;
using Foundation.Annotations;

namespace Foundation.Common.Threading
{
    /// <summary>
    /// Joins concurrent callers onto one run of a function: a caller arriving while a run is in
    /// progress waits for that run and gets its result or exception; the next caller after it
    /// ends starts a new run. A caller's token cancels only that caller's wait, unless
    /// cancelWhenAllCallersCancel is set, in which case the run is cancelled once every caller
    /// waiting on it has cancelled. Disposing cancels the run in progress.
    /// </summary>
    public sealed class TaskJointExt<T> : IDisposable, IAsyncDisposable
    {
        private readonly Func<CancellationToken, Task<T>> _func;
        private readonly bool _cancelWhenAllCallersCancel;
        private readonly object _sync = new object();
        private readonly CancellationTokenSource _disposal = new CancellationTokenSource();
        private Run? _run;
        private bool _disposed;

        public TaskJointExt(Func<CancellationToken, Task<T>> func, bool cancelWhenAllCallersCancel)
        {
            _func = Check.NotNull(func, nameof(func));
            _cancelWhenAllCallersCancel = cancelWhenAllCallersCancel;
        }

        public async Task<T> ExecuteAsync(CancellationToken cancellationToken)
        {
            Run run;
            lock (_sync)
            {
                if (_disposed)
                {
                    throw new ObjectDisposedException(nameof(TaskJointExt<T>));
                }

                if (_run == null || _run.Task.IsCompleted)
                {
                    var source = CancellationTokenSource.CreateLinkedTokenSource(_disposal.Token);
                    _run = new Run(source, Task.Run(() => _func(source.Token)));
                }

                run = _run;
                run.Callers++;
            }

            try
            {
                var cancelled = TaskServices.ToCancelledTask(cancellationToken);
                await Task.WhenAny(run.Task, cancelled).ConfigureAwait(false);
                cancellationToken.ThrowIfCancellationRequested();
                return await run.Task.ConfigureAwait(false);
            }
            finally
            {
                lock (_sync)
                {
                    run.Callers--;
                    if (_cancelWhenAllCallersCancel && run.Callers == 0 && !run.Task.IsCompleted)
                    {
                        run.Source.Cancel();
                    }
                }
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

                _disposed = true;
            }

            _disposal.Cancel();
        }

        /// <summary>Cancels the run in progress and waits for it to end.</summary>
        public async ValueTask DisposeAsync()
        {
            Dispose();

            Task? running;
            lock (_sync)
            {
                running = _run?.Task;
            }

            if (running != null)
            {
                await running.ContinueWith(_ => { }, CancellationToken.None, TaskContinuationOptions.ExecuteSynchronously, TaskScheduler.Default).ConfigureAwait(false);
            }
        }

        private sealed class Run
        {
            public Run(CancellationTokenSource source, Task<T> task)
            {
                Source = source;
                Task = task;
            }

            public CancellationTokenSource Source { get; }

            public Task<T> Task { get; }

            public int Callers { get; set; }
        }
    }
}
