using Foundation.Annotations;
using Microsoft.Extensions.Logging;

namespace Foundation.Common.Threading
{
    /// <summary>
    /// Creates task queues that log the start, end and failure of their operations. The
    /// ownership token handed out with a queue ends it when disposed.
    /// </summary>
    public static class TaskQueueFactory
    {
        /// <summary>
        /// A queue with no token: its owner is whoever wraps it with an owning form such as
        /// <see cref="TaskQueueCancelPreviousExtensions.CreateCancelPrevious(ITaskQueue, out ITaskQueueOwnershipToken)"/>.
        /// </summary>
        public static ITaskQueue CreateWithLogging(string name)
        {
            return new TaskQueue(TaskQueueLog.ForName(name));
        }

        public static ITaskQueue CreateWithLogging(string name, out ITaskQueueOwnershipToken ownershipToken)
        {
            var queue = new TaskQueue(TaskQueueLog.ForName(name));
            ownershipToken = new TaskQueueOwnershipToken(queue);
            return queue;
        }

        /// <summary>The form for a token field filled by reference.</summary>
        public static ITaskQueue CreateWithLogging<TToken>(string name, ref TToken ownershipToken)
            where TToken : class, ITaskQueueOwnershipToken
        {
            var queue = CreateWithLogging(name, out var token);
            ownershipToken = (TToken)token;
            return queue;
        }

        public static ITaskQueue CreateWithLogging(ILogger logger, out ITaskQueueOwnershipToken ownershipToken)
        {
            Check.NotNull(logger, nameof(logger));

            var queue = new TaskQueue(TaskQueueLog.ForLogger(logger));
            ownershipToken = new TaskQueueOwnershipToken(queue);
            return queue;
        }
    }
}
