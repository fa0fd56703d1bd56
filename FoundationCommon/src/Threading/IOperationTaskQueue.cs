using System;
using System.Threading;
using System.Threading.Tasks;

namespace Foundation.Common.Threading
{
    /// <summary>
    /// A queue that carries the operation name given by <see cref="TaskQueueExtensions.WithOperationName"/>
    /// down to the queue that logs it.
    /// </summary>
    internal interface IOperationTaskQueue : ITaskQueue
    {
        Task<T> Enqueue<T>(string? operationName, Func<CancellationToken, Task<T>> taskFunc, CancellationToken cancellationToken);
    }
}
