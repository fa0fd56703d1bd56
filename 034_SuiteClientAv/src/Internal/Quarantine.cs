using System;
using System.Linq;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Common.Collections;
using Foundation.Common.Primitives;
using Foundation.Common.Threading;
using Foundation.Rpc.Client;
using Microsoft.Extensions.Logging;
using Suite.Common.Av.Communication;
using Suite.Common.Av.Communication.Callbacks;
using Suite.Common.Av.Communication.Commands;

namespace Suite.Client.Av.Internal
{
    internal sealed partial class Quarantine : NotifyPropertyChanged, IQuarantine
    {
        public Quarantine(ILogger<Quarantine> logger, IServiceManagement serviceManagement)
        {
            this.logger = logger;
            this.serviceManagement = serviceManagement;

            // Subscriptions are made before any field other than logger and serviceManagement is
            // set here, so callbacks may depend on state initialised in the other part of this
            // partial class.
            Observable<QuarantineChangedCallback>(logger, serviceManagement, OnQuarantineChanged);
            Observable<QuarantineUpdatedDateCallback>(logger, serviceManagement, OnQuarantineUpdatedDate);
        }

        public IObservableReadOnlyCollection<IQuarantinedItem> Items => items;

        public DateTimeOffset UpdatedDate
        {
            get => updatedDate;
            private set => SetProperty(ref updatedDate, value);
        }

        public bool IsRemovingOrIgnoring
        {
            get => isRemovingOrIgnoring;
            private set => SetProperty(ref isRemovingOrIgnoring, value);
        }

        /// <summary>
        /// Subscriptions are disposed first so no callback schedules new work on a throttle that is
        /// being disposed.
        /// </summary>
        public void Dispose()
        {
            disposables.Dispose();
            throttle.Dispose();
        }

        /// <summary>
        /// Same order as Dispose, but waits for the throttle to finish asynchronously.
        /// </summary>
        public async ValueTask DisposeAsync()
        {
            disposables.Dispose();
            await throttle.DisposeAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Returns false instead of throwing when the service cannot be reached; other exceptions
        /// still propagate.
        /// </summary>
        public async Task<bool> RemoveAsync(params IQuarantinedItem[] items)
        {
            Check.NotNull(items, nameof(items));

            try
            {
                await serviceManagement
                    .ExecuteAsync(new QuarantineDestroyCommand(items))
                    .ConfigureAwait(false);

                return true;
            }
            catch (ServiceCommunicationException)
            {
            }

            return false;
        }

        public async Task<bool> RemoveAsync(IQuarantinedItem item)
        {
            Check.NotNull(item, nameof(item));

            try
            {
                await serviceManagement
                    .ExecuteAsync(new QuarantineDestroyOneCommand(item))
                    .ConfigureAwait(false);

                return true;
            }
            catch (ServiceCommunicationException)
            {
            }

            return false;
        }

        public async Task<bool> IgnoreAsync(params IQuarantinedItem[] items)
        {
            Check.NotNull(items, nameof(items));

            try
            {
                await serviceManagement
                    .ExecuteAsync(new QuarantineIgnoreCommand(items))
                    .ConfigureAwait(false);

                return true;
            }
            catch (ServiceCommunicationException)
            {
            }

            return false;
        }

        public async Task<bool> IgnoreAsync(IQuarantinedItem item)
        {
            Check.NotNull(item, nameof(item));

            try
            {
                await serviceManagement
                    .ExecuteAsync(new QuarantineIgnoreOneCommand(item))
                    .ConfigureAwait(false);

                return true;
            }
            catch (ServiceCommunicationException)
            {
            }

            return false;
        }

        /// <summary>
        /// Both commands travel in one ExecuteAsync call; on success the tracking id comes from the
        /// response, on communication failure the id is an empty string.
        /// </summary>
        public async Task<(bool Success, string TrackingId)> IgnoreAndReportAsync(
            IQuarantinedItem item, string userNote)
        {
            try
            {
                var response = await serviceManagement
                    .ExecuteAsync(
                        new QuarantineIgnoreOneCommand(item),
                        new UploadUserNoteCommand(userNote))
                    .ConfigureAwait(false);

                return (true, response.TrackingId);
            }
            catch (ServiceCommunicationException)
            {
            }

            return (false, string.Empty);
        }

        public async Task<bool> RemoveAllAsync()
        {
            try
            {
                await serviceManagement
                    .ExecuteAsync(new QuarantineDestroyAllCommand())
                    .ConfigureAwait(false);

                return true;
            }
            catch (ServiceCommunicationException)
            {
            }

            return false;
        }

        public async Task<bool> IgnoreAllAsync()
        {
            try
            {
                await serviceManagement
                    .ExecuteAsync(new QuarantineIgnoreAllCommand())
                    .ConfigureAwait(false);

                return true;
            }
            catch (ServiceCommunicationException)
            {
            }

            return false;
        }

        private void OnQuarantineChanged(QuarantineChangedCallback e)
        {
            IsRemovingOrIgnoring = e.IsRemovingOrIgnoring;
            // Only the latest snapshot is kept; the volatile field lets the throttled update read
            // whatever list arrived last, so bursts of callbacks collapse into one reset.
            itemsSource = e.Items;

            // The list is not rebuilt on the callback thread; the throttle coalesces rapid changes
            // into a later UpdateItems call.
            ScheduleUpdate();
        }

        private void OnQuarantineUpdatedDate(QuarantineUpdatedDateCallback e)
        {
            UpdatedDate = e.UpdatedDate;
        }

        private void UpdateItems()
        {
            // Read the volatile field once so the count that is logged and the reset both use the
            // same snapshot.
            var source = itemsSource;

            logger.LogTrace("{0}: Updating, new Items count {1}", nameof(UpdateItems), source.Count());

            // Replaces the whole contents rather than diffing, so listeners see a reset instead of
            // individual adds and removes.
            items.Reset(source);
        }

        private void ScheduleUpdate()
        {
            // A change callback can still arrive after Dispose has torn down the throttle; that
            // late notification is dropped.
            try
            {
                throttle.Run();
            }
            catch (ObjectDisposedException)
            {
            }
        }

        private readonly ILogger<Quarantine> logger;
        private readonly IServiceManagement serviceManagement;

        private readonly DisposableBag disposables;
        private readonly ObservableList<IQuarantinedItem> items;
        private readonly TaskRunner throttle;
        private volatile System.Collections.Generic.IEnumerable<IQuarantinedItem> itemsSource;

        private DateTimeOffset updatedDate;
        private bool isRemovingOrIgnoring;
    }
}
