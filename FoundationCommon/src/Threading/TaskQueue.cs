using System;
using System.Threading;
using System.Threading.Tasks;
using Foundation.Annotations;

namespace Foundation.Common.Threading
{
    /// <summary>
    /// Runs its tasks one after another on the thread pool, in the order they were enqueued; a
    /// task starts only when the one before it has ended, however that one ended. Disposing the
    /// queue ends it: tasks not yet started are cancelled, the running one sees its token
    /// cancelled, and later Enqueue calls throw <see cref="ObjectDisposedException"/>.
    /// </summary>
    public sealed class TaskQueue : IOperationTaskQueue, IAsyncDisposable, IDisposable
    {
        /// <summary>The queue whose task runs on the current flow, so that disposing from inside does not wait on itself.</summary>
        private static readonly AsyncLocal<TaskQueue?> s_running = new AsyncLocal<TaskQueue?>();

        private readonly object _sync = new object();
        private readonly CancellationTokenSource _disposal = new CancellationTokenSource();
        private readonly TaskQueueLog? _log;
        private Task _tail = Task.CompletedTask;
        private bool _disposed;

        public TaskQueue()
            : this(null)
        {
        }

        internal TaskQueue(TaskQueueLog? log)
        {
            _log = log;
        }

        public Task<T> Enqueue<T>(Func<CancellationToken, Task<T>> taskFunc, CancellationToken cancellationToken)
        {
            return Enqueue(null, taskFunc, cancellationToken);
        }

        public Task<T> Enqueue<T>(string? operationName, Func<CancellationToken, Task<T>> taskFunc, CancellationToken cancellationToken)
        {
            Check.NotNull(taskFunc, nameof(taskFunc));

            lock (_sync)
            {
                if (_disposed)
                {
                    throw new ObjectDisposedException(nameof(TaskQueue));
                }

                // The continuation runs whatever the previous task's outcome, and on the thread
                // pool, never inline on the caller's thread.
                var task = _tail.ContinueWith(
                    _ => RunAsync(operationName, taskFunc, cancellationToken),
                    CancellationToken.None,
                    TaskContinuationOptions.DenyChildAttach,
                    TaskScheduler.Default).Unwrap();
                _tail = task;
                return task;
            }
        }

        private async Task<T> RunAsync<T>(string? operationName, Func<CancellationToken, Task<T>> taskFunc, CancellationToken cancellationToken)
        {
            using (var linked = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken, _disposal.Token))
            {
                // A task cancelled while it waited, or left when the queue ended, never starts.
                linked.Token.ThrowIfCancellationRequested();

                s_running.Value = this;
                _log?.Started(operationName);
                try
                {
                    var result = await taskFunc(linked.Token).ConfigureAwait(false);
                    _log?.Completed(operationName);
                    return result;
                }
                catch (OperationCanceledException)
                {
                    _log?.Cancelled(operationName);
                    throw;
                }
                catch (Exception exception)
                {
                    _log?.Failed(operationName, exception);
                    throw;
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

        /// <summary>
        /// Ends the queue like <see cref="Dispose"/> and waits until the running task has ended,
        /// unless it is called from that task.
        /// </summary>
        public async ValueTask DisposeAsync()
        {
            Dispose();

            Task tail;
            lock (_sync)
            {
                tail = _tail;
            }

            if (s_running.Value != this)
            {
                await tail.ContinueWith(_ => { }, CancellationToken.None, TaskContinuationOptions.ExecuteSynchronously, TaskScheduler.Default).ConfigureAwait(false);
            }
        }

        public override string ToString() => _log?.Name ?? nameof(TaskQueue);
    }
}
