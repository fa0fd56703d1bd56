/*
 * Raises an auto connect/disconnect trigger with source ResumeFromSleep about two seconds after
 * the system resumes. Initialize subscribes to the power-mode Suspended and Resumed events and
 * Cleanup unsubscribes; both are guarded by a lock and a flag, so repeated calls do nothing. Each
 * event enqueues work on a queue created with CreateCancelPrevious, and the resume work stops
 * without raising anything if its token is cancelled during the wait. The suspend item does no
 * work of its own; its only effect comes from being queued after any pending resume. Disposing
 * releases the queue through its ownership token.
 */
using System;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Common.Power;
using Foundation.Common.Threading;
using Foundation.Vpn.Auto.Triggers;

namespace Suite.Service.Vpn.AutoConnectDisconnect
{
    internal sealed class ResumeFromSleepTrigger : IVpnAutoConnectDisconnectTrigger, IDisposable, IAsyncDisposable
    {
        private readonly IPowerModeEvents _powerModeEvents;

        /// <summary>
        /// Private lock object guarding _initialized and the event subscriptions, so Initialize and
        /// Cleanup cannot interleave.
        /// </summary>
        private readonly object _target;

        private readonly ITaskQueue _taskQueue;
        /// <summary>
        /// Owning token for the queue; disposing it is how Dispose and DisposeAsync release the
        /// queue.
        /// </summary>
        private readonly ITaskQueueOwnershipToken _taskQueueOwnership;

        private bool _initialized;

        public ResumeFromSleepTrigger(IPowerModeEvents powerModeEvents)
        {
            _target = new object();
            Check.NotNull(powerModeEvents, nameof(powerModeEvents));

            _powerModeEvents = powerModeEvents;
            _taskQueue = TaskQueueFactory.CreateWithLogging(Constants.ComponentName).CreateCancelPrevious(out _taskQueueOwnership);
        }

        public event EventHandler<TriggerConnectDisconnectEventArgs> TriggerAutoConnectDisconnect;

        public void Dispose() =>
            _taskQueueOwnership.Dispose();

        public async ValueTask DisposeAsync() =>
            await _taskQueueOwnership.DisposeAsync().ConfigureAwait(false);

        public void Initialize()
        {
            lock (_target)
            {
                // A second Initialize returns here, so the handlers are never attached twice.
                if (_initialized)
                {
                    return;
                }

                _powerModeEvents.Suspended += OnSuspended;
                _powerModeEvents.Resumed += OnResume;

                _initialized = true;
            }
        }

        public void Cleanup()
        {
            lock (_target)
            {
                // Cleanup before Initialize, or a second Cleanup, returns here without touching
                // the events.
                if (!_initialized)
                {
                    return;
                }

                _powerModeEvents.Suspended -= OnSuspended;
                _powerModeEvents.Resumed -= OnResume;

                _initialized = false;
            }
        }

        private void OnSuspended(object sender, EventArgs e)
        {
            _taskQueue.WithOperationName(nameof(OnSuspended)).Enqueue(() => { });
        }

        private void OnResume(object sender, EventArgs e)
        {
            _taskQueue.WithOperationName(nameof(OnResume)).Enqueue(async token =>
            {
                // Give network connection some time to connect
                // Also mitigate the side effects of the bug on some devices where OnResume is received multiple times
                try
                {
                    await Task.Delay(TimeSpan.FromSeconds(2), token).ConfigureAwait(false);
                }
                catch (OperationCanceledException)
                {
                    // A cancelled wait ends this item silently, so no trigger is raised for this
                    // resume.
                    return;
                }

                // Runs on the task queue after the delay, not on the thread that delivered the
                // power event.
                TriggerAutoConnectDisconnect.SafeInvoke(this,
                    new TriggerConnectDisconnectEventArgs(VpnAutoConnectDisconnectTriggerSource.ResumeFromSleep));
            });
        }
    }
}
