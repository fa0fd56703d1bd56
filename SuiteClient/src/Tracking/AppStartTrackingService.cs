/*
 * Sends one "app_start" tracking event shortly after the service starts. The constructor creates a
 * dedicated logging task queue and keeps its ownership token. Initialize enqueues a single job
 * that waits one second and then hands a fixed AppStartEvent to the tracker. If the job is
 * cancelled during that wait, it ends without tracking anything. Disposing the service, either
 * synchronously or asynchronously, disposes the ownership token.
 */
using System;
using System.Threading.Tasks;
using Foundation.Tracking;
using Foundation.Common.Threading;
using Foundation.Composition;
using Foundation.Annotations;
using System.Threading;

namespace Suite.Client.Tracking
{
    internal sealed class AppStartTrackingService : IContainerScopeService, IAsyncDisposable, IDisposable
    {
        private readonly IMetaEventTracker _eventTracker;

        private readonly ITaskQueue _taskQueue;
        private readonly ITaskQueueOwnershipToken _taskQueueOwnershipToken;

        public AppStartTrackingService (IMetaEventTracker eventTracker)
        {
            Check.NotNull (eventTracker, nameof (eventTracker));

            _eventTracker = eventTracker;

            _taskQueue = TaskQueueFactory.CreateWithLogging (nameof (AppStartTrackingService), out _taskQueueOwnershipToken);
        }

        public void Initialize ()
        {
            // The job runs on the queue rather than inline, so Initialize returns without waiting
            // out the one-second delay.
            _taskQueue.WithOperationName ("AppStartEventTrack").Enqueue (OnTrackAppStartEventAsync);
        }

        private async Task OnTrackAppStartEventAsync (CancellationToken cancellationToken)
        {
            try
            {
                // If the token is cancelled during the delay, Task.Delay throws
                // OperationCanceledException, which is caught below, so Track is skipped.
                await Task.Delay (TimeSpan.FromSeconds (1), cancellationToken).ConfigureAwait (false);

                var appStartEvent = new AppStartEvent
                {
                    Reason = "MainAppAndStartupProcessExited",
                    Source = "ExitStartupApp"
                };

                _eventTracker.Track (appStartEvent);
            }
            catch (OperationCanceledException)
            {
                //Suppress the exception
                return;
            }
        }

        public async ValueTask DisposeAsync () =>
            await _taskQueueOwnershipToken.DisposeAsync ().ConfigureAwait (false);

        public void Dispose () =>
            _taskQueueOwnershipToken.Dispose ();
    }
}
