using System;

namespace Foundation.Common.Threading
{
    /// <summary>
    /// Held by the owner of a task queue: disposing it ends the queue. Queued tasks that have not
    /// started are cancelled, the running one sees its token cancelled, and later Enqueue calls
    /// throw <see cref="ObjectDisposedException"/>. DisposeAsync also waits for the running task.
    /// </summary>
    public interface ITaskQueueOwnershipToken : IDisposable, IAsyncDisposable
    {
    }
}
