using System;
using System.Threading;
using System.Threading.Tasks;
using Foundation.Annotations;

namespace Foundation.Common.Threading
{
    /// <summary>
    /// A view over another queue: its tasks go into that queue, in the same order as every other
    /// task enqueued there.
    /// </summary>
    internal abstract class TaskQueueDecorator : IOperationTaskQueue
    {
        protected TaskQueueDecorator(ITaskQueue inner)
        {
            Inner = Check.NotNull(inner, nameof(inner));
        }

        protected ITaskQueue Inner { get; }

        public Task<T> Enqueue<T>(Func<CancellationToken, Task<T>> taskFunc, CancellationToken cancellationToken)
        {
            return Enqueue(null, taskFunc, cancellationToken);
        }

        public abstract Task<T> Enqueue<T>(string? operationName, Func<CancellationToken, Task<T>> taskFunc, CancellationToken cancellationToken);

        protected Task<T> EnqueueInner<T>(string? operationName, Func<CancellationToken, Task<T>> taskFunc, CancellationToken cancellationToken)
        {
            // The name reaches the inner queue only if that queue can take one; otherwise it is
            // dropped.
            return Inner is IOperationTaskQueue operationQueue
                ? operationQueue.Enqueue(operationName, taskFunc, cancellationToken)
                : Inner.Enqueue(taskFunc, cancellationToken);
        }
    }

    /// <summary>Names the operations enqueued through it in the queue's log.</summary>
    internal sealed class NamedOperationTaskQueue : TaskQueueDecorator
    {
        private readonly string _operationName;

        public NamedOperationTaskQueue(ITaskQueue inner, string operationName)
            : base(inner)
        {
            _operationName = Check.NotNull(operationName, nameof(operationName));
        }

        public override Task<T> Enqueue<T>(string? operationName, Func<CancellationToken, Task<T>> taskFunc, CancellationToken cancellationToken)
        {
            // A name given per call wins over the view's own.
            return EnqueueInner(operationName ?? _operationName, taskFunc, cancellationToken);
        }
    }

    /// <summary>
    /// Hands the exceptions of type <typeparamref name="TException"/> that its tasks throw to a
    /// handler; such a task then ends with the default result. Cancellation is passed on.
    /// </summary>
    internal sealed class ExceptionHandlingTaskQueue<TException> : TaskQueueDecorator
        where TException : Exception
    {
        private readonly Action<TException> _handler;

        public ExceptionHandlingTaskQueue(ITaskQueue inner, Action<TException> handler)
            : base(inner)
        {
            _handler = Check.NotNull(handler, nameof(handler));
        }

        public override Task<T> Enqueue<T>(string? operationName, Func<CancellationToken, Task<T>> taskFunc, CancellationToken cancellationToken)
        {
            Check.NotNull(taskFunc, nameof(taskFunc));

            // The wrapper runs inside the inner queue, so the handler runs before the next task
            // starts.
            return EnqueueInner(operationName, async token =>
            {
                try
                {
                    return await taskFunc(token).ConfigureAwait(false);
                }
                catch (TException exception) when (!(exception is OperationCanceledException))
                {
                    _handler(exception);
                    // For a reference type T, the task's result is null.
                    return default!;
                }
            }, cancellationToken);
        }
    }

    /// <summary>
    /// Each task enqueued cancels the one enqueued before it, whether that one is running or still
    /// waiting; the tasks still run one after another in the inner queue.
    /// </summary>
    internal sealed class CancelPreviousTaskQueue : TaskQueueDecorator, IDisposable, IAsyncDisposable
    {
        private readonly object _sync = new object();
        private CancellationTokenSource? _current;
        private bool _disposed;

        public CancelPreviousTaskQueue(ITaskQueue inner)
            : base(inner)
        {
        }

        public override Task<T> Enqueue<T>(string? operationName, Func<CancellationToken, Task<T>> taskFunc, CancellationToken cancellationToken)
        {
            Check.NotNull(taskFunc, nameof(taskFunc));

            CancellationTokenSource? previous;
            CancellationTokenSource current;
            lock (_sync)
            {
                if (_disposed)
                {
                    throw new ObjectDisposedException(nameof(CancelPreviousTaskQueue));
                }

                previous = _current;
                // Each task gets its own source, so cancelling it touches only that task.
                current = _current = new CancellationTokenSource();
            }

            // Cancelled outside the lock, so callbacks registered on the token never run while the
            // lock is held.
            previous?.Cancel();

            // The task ends on its caller's token or on the next Enqueue, whichever comes first.
            var linked = CancellationTokenSource.CreateLinkedTokenSource(current.Token, cancellationToken);
            var task = EnqueueInner(operationName, taskFunc, linked.Token);
            // Disposing the linked source once the task ends releases its registration on the
            // caller's token.
            task.ContinueWith(_ => linked.Dispose(), CancellationToken.None, TaskContinuationOptions.ExecuteSynchronously, TaskScheduler.Default);
            return task;
        }

        public void Dispose()
        {
            CancellationTokenSource? current;
            lock (_sync)
            {
                if (_disposed)
                {
                    return;
                }

                _disposed = true;
                current = _current;
            }

            // Only the newest task needs cancelling; the Enqueue after each earlier task already
            // cancelled it.
            current?.Cancel();
        }

        public ValueTask DisposeAsync()
        {
            // Nothing to wait for here: the tasks run in the inner queue, whose owner waits for
            // them.
            Dispose();
            return default;
        }
    }
}
