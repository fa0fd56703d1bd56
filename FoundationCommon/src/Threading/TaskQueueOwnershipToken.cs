using System;
using System.Threading.Tasks;
using Foundation.Annotations;

namespace Foundation.Common.Threading
{
    /// <summary>
    /// Ends the queues it owns when disposed, the outermost first.
    /// </summary>
    internal sealed class TaskQueueOwnershipToken : ITaskQueueOwnershipToken
    {
        private readonly object[] _queues;

        public TaskQueueOwnershipToken(params object[] queues)
        {
            // Queues are ended in the order given, the outermost first; an item that is neither
            // disposable form is skipped.
            _queues = Check.NotNull(queues, nameof(queues));
        }

        public void Dispose()
        {
            foreach (var queue in _queues)
            {
                (queue as IDisposable)?.Dispose();
            }
        }

        public async ValueTask DisposeAsync()
        {
            foreach (var queue in _queues)
            {
                // The async form comes first, so a queue that can wait for its running task does
                // so before the next one is ended.
                if (queue is IAsyncDisposable asyncDisposable)
                {
                    await asyncDisposable.DisposeAsync().ConfigureAwait(false);
                }
                else
                {
                    (queue as IDisposable)?.Dispose();
                }
            }
        }
    }
}
