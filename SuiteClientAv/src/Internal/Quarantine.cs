/*
 * Keeps a client-side copy of the service's quarantine list and date, and forwards user actions on
 * quarantined items to the service. Each action wraps its items in a command sent through the
 * service management channel. A ServiceCommunicationException becomes false (or error text)
 * instead of a thrown exception. The change callback sets the removing-or-ignoring flag, stores
 * the newest item sequence in a volatile field and schedules a task runner. That runner's
 * UpdateItems then resets the observable list to whatever sequence is stored at that moment. The
 * date callback sets UpdatedDate directly through SetProperty.
 */
using Foundation.Common.Reactive;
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
    internal sealed partial class Quarantine : NotifyPropertyChanged, IQuarantine, IDisposable, IAsyncDisposable
    {
        /// <summary>
        /// The list starts empty and is filled only by change callbacks; nothing here asks the
        /// service for its current state.
        /// </summary>
        public Quarantine(ILogger<Quarantine> logger, IServiceManagement serviceManagement, ICallbackObservable callbackObservable)
        {
            this.logger = logger;
            this.serviceManagement = serviceManagement;
            items = new ObservableList<IQuarantinedItem>();
            itemsSource = Array.Empty<IQuarantinedItem>();
            // The runner is handed UpdateItems and the change callback only calls Run on it, so
            // the list reset happens wherever the runner executes it, not inside the callback
            // itself.
            throttle = new TaskRunner(UpdateItems);
            disposables = new DisposableBag(2);

            // Subscriptions are made last, so a callback arriving at once finds the list and the
            // throttle in place.
            disposables.Add(callbackObservable.GetObservable<QuarantineChangedCallback>().Subscribe(OnQuarantineChanged));
            disposables.Add(callbackObservable.GetObservable<QuarantineUpdatedDateCallback>().Subscribe(OnQuarantineUpdatedDate));
        }

        /// <summary>
        /// Callers get the observable list itself, so they see each Reset as it happens; only this
        /// class changes its contents.
        /// </summary>
        public IObservableReadOnlyCollection<IQuarantinedItem> Items => items;

        public DateTimeOffset UpdatedDate
        {
            get => updatedDate;
            private set => SetProperty(ref updatedDate, value);
        }

        /// <summary>
        /// Mirrors the flag from the last change callback; sending a remove or ignore command does
        /// not set it here.
        /// </summary>
        public bool IsRemovingOrIgnoring
        {
            get => isRemovingOrIgnoring;
            private set => SetProperty(ref isRemovingOrIgnoring, value);
        }

        /// <summary>
        /// Subscriptions are disposed before the runner, so no new callback can schedule work on a
        /// runner being torn down; ScheduleUpdate still tolerates one that arrives late.
        /// </summary>
        public void Dispose()
        {
            disposables.Dispose();
            throttle.Dispose();
        }

        public async ValueTask DisposeAsync()
        {
            disposables.Dispose();
            await throttle.DisposeAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Returns true once the service accepts the batch command and false on a communication
        /// failure; other exceptions pass through. The list is not touched here, since it changes
        /// only through a later change callback.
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

        /// <summary>
        /// The single-item form sends its own command rather than a one-element batch, with the
        /// same true/false result.
        /// </summary>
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

        /// <summary>
        /// Follows the removal pattern: true on success, false on a communication failure, any
        /// other exception propagates.
        /// </summary>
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
        /// The item is ignored and reported in one command; when the service refuses or cannot be
        /// reached, the exception's message is returned as the error text.
        /// </summary>
        public async Task<(bool isSuccess, string error)> IgnoreAndReportAsync(
            IQuarantinedItem item, string userNote)
        {
            try
            {
                await serviceManagement
                    .ExecuteAsync(new QuarantineIgnoreOneAndReportCommand(item, userNote))
                    .ConfigureAwait(false);

                return (true, string.Empty);
            }
            catch (ServiceCommunicationException exception)
            {
                return (false, exception.Message);
            }
        }

        /// <summary>
        /// Sends a command with no item list; true on success, false on a communication failure.
        /// </summary>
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

        /// <summary>
        /// The flag is set before the items are stored, so observers of the flag may see it change
        /// before the list does.
        /// </summary>
        private void OnQuarantineChanged(QuarantineChangedCallback e)
        {
            IsRemovingOrIgnoring = e.IsRemovingOrIgnoring;
            // Only a reference is stored; UpdateItems reads this field when it runs, so if changes
            // with 5 and then 3 items both arrive first, the reset uses the 3-item sequence.
            itemsSource = e.Items;

            ScheduleUpdate();
        }

        private void OnQuarantineUpdatedDate(QuarantineUpdatedDateCallback e)
        {
            UpdatedDate = e.UpdatedDate;
        }

        /// <summary>
        /// Reads the field once into a local so the logged count and the reset work on the same
        /// sequence even if a callback replaces it meanwhile.
        /// </summary>
        private void UpdateItems()
        {
            var source = itemsSource;

            logger.LogTrace("{0}: Updating, new Items count {1}", nameof(UpdateItems), source.Count());

            items.Reset(source);
        }

        /// <summary>
        /// A callback arriving after Dispose finds the runner disposed; the resulting
        /// ObjectDisposedException is swallowed so the callback path does not fail.
        /// </summary>
        private void ScheduleUpdate()
        {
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
        /// <summary>
        /// Volatile because callbacks write it and the runner reads it, possibly on different
        /// threads.
        /// </summary>
        private volatile System.Collections.Generic.IEnumerable<IQuarantinedItem> itemsSource;

        private DateTimeOffset updatedDate;
        private bool isRemovingOrIgnoring;
    }
}
