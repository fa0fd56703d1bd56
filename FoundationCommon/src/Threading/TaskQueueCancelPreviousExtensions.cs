using Foundation.Annotations;

namespace Foundation.Common.Threading
{
    /// <summary>
    /// Cancel-previous queues: each task enqueued cancels the one enqueued before it, running or
    /// waiting, so only the newest one runs to its end.
    /// </summary>
    public static class TaskQueueCancelPreviousExtensions
    {
        /// <summary>A view over <paramref name="taskQueue"/>, which keeps its owner.</summary>
        public static ITaskQueue CreateCancelPrevious(this ITaskQueue taskQueue)
        {
            return new CancelPreviousTaskQueue(Check.NotNull(taskQueue, nameof(taskQueue)));
        }

        /// <summary>
        /// The token ends both the cancel-previous queue and <paramref name="taskQueue"/> under it.
        /// </summary>
        public static ITaskQueue CreateCancelPrevious(this ITaskQueue taskQueue, out ITaskQueueOwnershipToken ownershipToken)
        {
            Check.NotNull(taskQueue, nameof(taskQueue));

            var queue = new CancelPreviousTaskQueue(taskQueue);
            ownershipToken = new TaskQueueOwnershipToken(queue, taskQueue);
            return queue;
        }

        /// <summary>The form for a token field filled by reference.</summary>
        public static ITaskQueue CreateCancelPrevious<TToken>(this ITaskQueue taskQueue, ref TToken ownershipToken)
            where TToken : class, ITaskQueueOwnershipToken
        {
            var queue = taskQueue.CreateCancelPrevious(out var token);
            ownershipToken = (TToken)token;
            return queue;
        }
    }
}
