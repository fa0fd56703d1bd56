/*
 * Runs the installer events tracker on a background task queue ten seconds after startup, and
 * again each time a client connects. Initialize queues the first run and then subscribes to
 * connection changes. Each run waits first and then tracks. The wait uses the queue's cancellation
 * token, and a cancelled wait ends the run quietly without tracking. Both Dispose and DisposeAsync
 * unsubscribe from connection changes before releasing the queue through its ownership token.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Common.Threading;
using Foundation.Composition;
using Foundation.Tracking;

namespace Suite.Service.Tracking
{
    class InstallerTrackingService : IContainerScopeService, IAsyncDisposable
    {
        private readonly ITaskQueue TaskQueue;
        private readonly ITaskQueueOwnershipToken QueueOwnershipToken;

        private readonly IInstallerEventsTracker m_installerEventsTracker;
        private readonly TimeSpan m_trackingInterval;
        private readonly IServiceClientCommunicationInfo m_clientCommunicationInfo;

        public InstallerTrackingService(
            [NotNull] IInstallerEventsTracker installerEventsTracker, [NotNull] IServiceClientCommunicationInfo serviceClientCommunicationInfo)
        {
            // Fixed delay that comes before every tracking pass, including the first one.
            m_trackingInterval = TimeSpan.FromSeconds(10);

            Check.NotNull(installerEventsTracker, "eventTracker");
            Check.NotNull(serviceClientCommunicationInfo, "serviceClientCommunicationInfo");

            m_installerEventsTracker = installerEventsTracker;
            m_clientCommunicationInfo = serviceClientCommunicationInfo;
            // The ownership token returned here is what Dispose and DisposeAsync later release.
            TaskQueue = TaskQueueFactory.CreateWithLogging(GetType().Name).CreateCancelPrevious(out QueueOwnershipToken);
        }
        public async ValueTask DisposeAsync()
        {
            // Unsubscribing before the token is released stops a late connection event from
            // enqueueing onto a queue that is being torn down.
            DetachFromEvents();
            await QueueOwnershipToken.DisposeAsync().ConfigureAwait(false);
        }
        public void Initialize()
        {
            // The returned task is not awaited, so Initialize returns at once while the first
            // delayed pass runs on the queue.
            TaskQueue.WithOperationName(nameof(TrackInstallerEvents)).EnqueueSafe(TrackInstallerEvents).ConfigureAwait(false);
            m_clientCommunicationInfo.ClientConnectionChanged += HandleClientConnectionChanged;
        }
        public void Dispose()
        {
            DetachFromEvents();
            QueueOwnershipToken.Dispose();
        }
        private void DetachFromEvents()
        {
            m_clientCommunicationInfo.ClientConnectionChanged -= HandleClientConnectionChanged;
        }
        private void HandleClientConnectionChanged(object sender, Foundation.Common.ValueEventArgs<bool> e)
        {
            // Only a connect (Value is true) starts a new pass; a disconnect is ignored.
            if (e.Value)
            {
                TaskQueue.WithOperationName(nameof(TrackInstallerEvents)).EnqueueSafe(TrackInstallerEvents).ConfigureAwait(false);
            }
        }
        /// <summary>
        /// If cancellation hits during the delay, Task.Delay throws TaskCanceledException. That
        /// exception is swallowed, so the pass ends without calling the tracker.
        /// </summary>
        private async Task TrackInstallerEvents(CancellationToken cancellationToken)
        {
            try
            {
                await Task.Delay(m_trackingInterval, cancellationToken).ConfigureAwait(false);
                await m_installerEventsTracker.TrackInstallerEvents().ConfigureAwait(false);
            }
            catch (TaskCanceledException)
            {
            }
        }
    }
}
