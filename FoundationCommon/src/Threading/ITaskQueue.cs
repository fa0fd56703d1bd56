using System;
using System.Threading;
using System.Threading.Tasks;

namespace Foundation.Common.Threading
{
    /// <summary>
    /// Runs the tasks given to it one after another, in the order they were enqueued. The other
    /// forms of Enqueue and EnqueueSafe are extensions over this one method.
    /// </summary>
    public interface ITaskQueue
    {
        /// <summary>
        /// The returned task completes with the result of <paramref name="taskFunc"/> once every
        /// task enqueued before it has ended. The function receives a token that is cancelled
        /// when <paramref name="cancellationToken"/> is, or when the queue ends.
        /// </summary>
        Task<T> Enqueue<T>(Func<CancellationToken, Task<T>> taskFunc, CancellationToken cancellationToken);
    }
}
