/*
 * Keeps a read-only observable list of activity items in step with the service's activity
 * callbacks, and lets the caller ask the service to clear them. Each ActivityCallback replaces the
 * stored snapshot and starts the task runner. The runner calls UpdateItems, which resets the list
 * from whatever snapshot is current at that moment. Dispose ends the subscription before the
 * runner.
 */
using Foundation.Common.Reactive;
using Foundation.Common;
using Foundation.Common.Collections;
using Foundation.Common.Threading;
using Suite.Common.Av.Activity;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Foundation.Rpc.Client;
using Suite.Common.Av.Communication.Callbacks;
using Suite.Common.Av.Communication.Commands;

namespace Suite.Client.Av.Internal
{
    /// <summary>
    /// Видимая UI-модель всплывающей информации
    /// </summary>
    internal class Activity : IActivity, IDisposable
    {
        private readonly IServiceManagement _service;
        private readonly DisposableBag _disposables;
        private readonly TaskRunner _updateViewDataTaskRunner;
        private readonly ObservableList<ActivityItem> _items;
        /// <summary>
        /// Volatile because callbacks write it and the runner's UpdateItems reads it.
        /// </summary>
        private volatile IEnumerable<ActivityItem> _lastNotificationActivities;

        public Activity(IServiceManagement service, ICallbackObservable callbackObservable)
        {
            Foundation.Annotations.Check.NotNull(service, nameof(service));
            Foundation.Annotations.Check.NotNull(callbackObservable, nameof(callbackObservable));

            _service = service;
            _items = new ObservableList<ActivityItem>();
            _lastNotificationActivities = Array.Empty<ActivityItem>();
            _updateViewDataTaskRunner = new TaskRunner(UpdateItems);
            _disposables = new DisposableBag(1);
            // The subscription is the bag's only entry, so disposing the bag stops further
            // callbacks.
            _disposables.Add(callbackObservable.GetObservable<ActivityCallback>().Subscribe(OnActivitiesChanged));
        }

        public IObservableReadOnlyCollection<ActivityItem> Items => _items;

        /// <summary>
        /// Освобождает ресурсы
        /// </summary>
        public void Dispose()
        {
            // Ending the subscription first means no new callback should reach the runner after it
            // is disposed.
            _disposables.Dispose();
            _updateViewDataTaskRunner.Dispose();
        }

        public async Task<bool> ClearAllAsync()
        {
            try
            {
                // Only ServiceCommunicationException becomes false; any other exception from the
                // command propagates to the caller.
                await _service.ExecuteAsync(new ActivityClearAllCommand()).ConfigureAwait(false);
                return true;
            }
            catch (ServiceCommunicationException) {
                return false;
            }
        }

        private void OnActivitiesChanged(ActivityCallback e)
        {
            // Only the latest snapshot is kept; earlier ones are overwritten, not queued.
            _lastNotificationActivities = e.Activities;
            RunProcessLastNotificationItems();
        }

        private void RunProcessLastNotificationItems()
        {
            try
            {
                _updateViewDataTaskRunner.Run();
            }
            catch (ObjectDisposedException)
            {
                // Может случиться во время закрытия объекта
            }
        }

        private void UpdateItems()
        {
            // Reads the field once, so Reset gets one consistent snapshot even if a newer callback
            // writes the field during the reset. The snapshot may be newer than the one that
            // started this run.
            IEnumerable<ActivityItem> lastActivities = _lastNotificationActivities;
            _items.Reset(lastActivities);
        }
    }
}
