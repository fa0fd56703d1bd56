/*
 * Exposes one shared task queue under the global queue interface by forwarding enqueuing and both
 * disposal paths unchanged to a single privately created TaskQueue, so its ordering, cancellation
 * and disposal behavior come from that queue.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

using Foundation.Composition;
using Foundation.Common.Threading;

namespace Foundation.Sdk.Composition.Modularity
{
    /// <summary>
    /// Represents a task queue...
    /// </summary>
    public sealed class GlobalTaskQueue : IGlobalTaskQueue, ITaskQueue, IAsyncDisposable, IDisposable
    {
        /// <summary>
        /// Created once in the constructor and never replaced, so every caller of this instance
        /// shares it.
        /// </summary>
        private readonly TaskQueue taskQueue;

        public GlobalTaskQueue()
        {
            taskQueue = new TaskQueue();
        }

        #region ITaskQueue methods and properties...

        /// <summary>
        /// Enqueues a task for asynchronous execution...
        /// </summary>
        public Task<T> Enqueue<T>(Func<CancellationToken, Task<T>> taskFunc, CancellationToken cancellationToken)
        {
            // The token is passed straight through, not checked here.
            return taskQueue.Enqueue(taskFunc, cancellationToken);
        }
        #endregion

        #region IAsyncDisposable methods and properties...

        public ValueTask DisposeAsync()
        {
            return taskQueue.DisposeAsync();
        }
        #endregion

        #region IDisposable methods and properties...

        public void Dispose()
        {
            // Both disposal paths reach the same inner queue.
            taskQueue.Dispose();
        }
        #endregion
    }
}
