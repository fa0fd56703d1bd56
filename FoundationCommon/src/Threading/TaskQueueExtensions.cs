using System;
using System.Threading;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Common.Diagnostics;

namespace Foundation.Common.Threading
{
    /// <summary>
    /// The forms of Enqueue over <see cref="ITaskQueue.Enqueue{T}"/>, and views over a queue that
    /// name, guard or restrict its operations. Every form keeps the queue's order.
    /// </summary>
    public static class TaskQueueExtensions
    {
        /// <summary>The operations enqueued through the returned view carry this name in the queue's log.</summary>
        public static ITaskQueue WithOperationName(this ITaskQueue taskQueue, string operationName)
        {
            return new NamedOperationTaskQueue(Check.NotNull(taskQueue, nameof(taskQueue)), operationName);
        }

        /// <summary>
        /// Exceptions of type <typeparamref name="TException"/> thrown by the tasks enqueued through
        /// the returned view go to <paramref name="handler"/> instead of the returned task.
        /// </summary>
        public static ITaskQueue OnException<TException>(this ITaskQueue taskQueue, Action<TException> handler)
            where TException : Exception
        {
            return new ExceptionHandlingTaskQueue<TException>(Check.NotNull(taskQueue, nameof(taskQueue)), handler);
        }

        /// <summary>
        /// The queue already runs one task at a time; the single-task view is the queue itself.
        /// </summary>
        public static ITaskQueue CreateSingle(this ITaskQueue taskQueue)
        {
            return Check.NotNull(taskQueue, nameof(taskQueue));
        }

        public static Task Enqueue(this ITaskQueue taskQueue, Action action, CancellationToken cancellationToken = default)
        {
            Check.NotNull(action, nameof(action));

            return taskQueue.Enqueue(_ =>
            {
                action();
                return Task.FromResult(default(Void));
            }, cancellationToken);
        }

        public static Task<T> Enqueue<T>(this ITaskQueue taskQueue, Func<T> func, CancellationToken cancellationToken = default)
        {
            Check.NotNull(func, nameof(func));

            return taskQueue.Enqueue(_ => Task.FromResult(func()), cancellationToken);
        }

        public static Task Enqueue(this ITaskQueue taskQueue, Func<Task> taskFunc, CancellationToken cancellationToken = default)
        {
            Check.NotNull(taskFunc, nameof(taskFunc));

            return taskQueue.Enqueue(_ => taskFunc(), cancellationToken);
        }

        public static Task<T> Enqueue<T>(this ITaskQueue taskQueue, Func<Task<T>> taskFunc, CancellationToken cancellationToken = default)
        {
            Check.NotNull(taskFunc, nameof(taskFunc));

            return taskQueue.Enqueue(_ => taskFunc(), cancellationToken);
        }

        public static Task Enqueue(this ITaskQueue taskQueue, Func<CancellationToken, Task> taskFunc, CancellationToken cancellationToken = default)
        {
            Check.NotNull(taskQueue, nameof(taskQueue));
            Check.NotNull(taskFunc, nameof(taskFunc));

            return taskQueue.Enqueue(async token =>
            {
                await taskFunc(token).ConfigureAwait(false);
                return default(Void);
            }, cancellationToken);
        }

        public static Task<T> Enqueue<T>(this ITaskQueue taskQueue, Func<CancellationToken, Task<T>> taskFunc)
        {
            Check.NotNull(taskQueue, nameof(taskQueue));

            return taskQueue.Enqueue(taskFunc, CancellationToken.None);
        }

        /// <summary>
        /// Like Enqueue, but the returned task never faults: a cancelled task or an ended queue is
        /// ignored, and any other exception is reported through <see cref="ExceptionPolicy"/>.
        /// </summary>
        public static Task EnqueueSafe(this ITaskQueue taskQueue, Func<CancellationToken, Task> taskFunc, CancellationToken cancellationToken = default)
        {
            Check.NotNull(taskQueue, nameof(taskQueue));
            Check.NotNull(taskFunc, nameof(taskFunc));

            Task task;
            try
            {
                task = taskQueue.Enqueue(taskFunc, cancellationToken);
            }
            catch (ObjectDisposedException)
            {
                return Task.CompletedTask;
            }

            return ObserveAsync(task);
        }

        public static Task EnqueueSafe(this ITaskQueue taskQueue, Func<Task> taskFunc, CancellationToken cancellationToken = default)
        {
            Check.NotNull(taskFunc, nameof(taskFunc));

            return taskQueue.EnqueueSafe(_ => taskFunc(), cancellationToken);
        }

        public static Task EnqueueSafe(this ITaskQueue taskQueue, Action<CancellationToken> action, CancellationToken cancellationToken = default)
        {
            Check.NotNull(action, nameof(action));

            return taskQueue.EnqueueSafe(token =>
            {
                action(token);
                return Task.CompletedTask;
            }, cancellationToken);
        }

        private static async Task ObserveAsync(Task task)
        {
            try
            {
                await task.ConfigureAwait(false);
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception exception)
            {
                ExceptionPolicy.ReportException(exception);
            }
        }
    }
}
