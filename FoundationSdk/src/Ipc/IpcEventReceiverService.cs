/*
 * Runs a background loop on a task queue that waits for a named IPC event obtained for the current
 * process and passes each signal to a subclass handler. The loop ends when cancellation is
 * requested or the handler returns false. Construction only creates the receiver and the queue;
 * Initialize must be called to enqueue the loop. Disposal releases the queue ownership token and
 * the receiver, which the loop's using block also disposes when it exits. The sealed subclass
 * flushes NLog each time the FlushLogs event is signaled.
 */
using System;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Common.Ipc;
using Foundation.Common.Threading;
using Foundation.Composition;
using NLog;

namespace Foundation.Sdk.Ipc
{
    public abstract class IpcEventReceiverService : IContainerScopeService, IAsyncDisposable, IDisposable
    {
        private static readonly ILogger _logger = LogManager.GetCurrentClassLogger();

        private readonly string _eventName;
        private readonly IpcEventReceiver _eventReceiver;
        private readonly ITaskQueue _taskQueue;
        private readonly ITaskQueueOwnershipToken _ownershipToken;
        private bool _disposed;

        /// <summary>
        /// Returning false ends the receive loop; returning true keeps waiting for the next signal.
        /// </summary>
        protected abstract Task<bool> HandleEventSignaled(CancellationToken cancellationToken);

        protected IpcEventReceiverService([NotNull]string eventName)
        {
            _eventName = Check.NotEmpty(eventName, nameof(eventName));
            _eventReceiver = IpcEventReceiver.ForCurrentProcess(_eventName);
            // The out ownership token is kept so that disposal can release the queue.
            _taskQueue = TaskQueueFactory.CreateWithLogging("IPCEvent", out _ownershipToken);
        }

        public virtual void Initialize()
        {
            _taskQueue
                .WithOperationName("ReceiveEvents")
                .Enqueue(ReceiveEventsAsync);
        }

        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }

        public async ValueTask DisposeAsync()
        {
            await DisposeAsyncCore().ConfigureAwait(false);

            // Dispose(false) only sets the disposed flag, because DisposeAsyncCore has already
            // released the token and the receiver.
            Dispose(disposing: false);
            GC.SuppressFinalize(this);
        }

        private async Task ReceiveEventsAsync(CancellationToken cancellationToken)
        {
            using (_eventReceiver)
            {
                while (!cancellationToken.IsCancellationRequested)
                {
                    // A false result means no event arrived, so the loop re-checks cancellation
                    // and waits again.
                    if (!await _eventReceiver.WaitForEventAsync(cancellationToken).ConfigureAwait(false))
                        continue;

                    _logger.Trace(CultureInfo.InvariantCulture, "Event {event} signaled.", _eventName);

                    if (!await HandleEventSignaled(cancellationToken).ConfigureAwait(false))
                        break;
                }
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            // Makes repeated Dispose calls harmless; only the first call releases the token and
            // the receiver.
            if (_disposed) return;

            if (disposing)
            {
                _ownershipToken.Dispose();
                _eventReceiver.Dispose();
            }
            _disposed = true;
        }

        protected virtual async ValueTask DisposeAsyncCore()
        {
            await _ownershipToken.DisposeAsync().ConfigureAwait(false);
            _eventReceiver.Dispose();
        }
    }

    public sealed class RemoteLogFlushControl : IpcEventReceiverService
    {
        private const string FlushLogsEventName = "FlushLogs";

        public RemoteLogFlushControl()
            : base(FlushLogsEventName)
        {
        }

        protected override Task<bool> HandleEventSignaled(CancellationToken cancellationToken)
        {
            // Returning true keeps the service listening for further flush requests.
            LogManager.Flush();
            return Task.FromResult(true);
        }
    }
}
