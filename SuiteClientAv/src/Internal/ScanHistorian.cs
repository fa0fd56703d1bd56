/*
 * Keeps a client-side copy of scan-history statistics: threats resolved, files scanned, last
 * manual scan date and last scan date. The values are read from the service with a
 * ScanHistoryQuery. A refresh runs whenever a scan callback reports Completed or Cancel, and also
 * through the AV action that Initialize registers for when communication is invalidated. Both
 * subscriptions are held in one DisposableBag, which Dispose releases. If the service cannot be
 * reached, the last known values are kept.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Common.Reactive;
using Foundation.Composition;
using Foundation.Rpc.Client;
using Suite.Client.Av.Communication;
using Suite.Client.Communication;
using Suite.Common.Av.Communication.Callbacks;
using Suite.Common.Av.Communication.Queries;

namespace Suite.Client.Av.Internal
{
    internal sealed class ScanHistorian : NotifyPropertyChanged, IScanHistorian, IInitializable, IDisposable
    {
        private readonly IServiceManagement _serviceManagement;
        private readonly ICommunicationInvalidatedActions _communicationInvalidatedActions;
        private readonly DisposableBag _disposable = new DisposableBag(1);

        private long _threatsResolvedCount;
        private long _filesScannedCount;
        private DateTimeOffset _lastManualScanDate;
        private DateTimeOffset _lastScanDate;

        public ScanHistorian(
            IServiceManagement serviceManagement,
            ICallbackObservable callbackObservable,
            ICommunicationInvalidatedActions communicationInvalidatedActions)
        {
            Check.NotNull(serviceManagement, nameof(serviceManagement));
            Check.NotNull(callbackObservable, nameof(callbackObservable));
            Check.NotNull(communicationInvalidatedActions, nameof(communicationInvalidatedActions));

            _serviceManagement = serviceManagement;
            _communicationInvalidatedActions = communicationInvalidatedActions;

            // Only Completed and Cancel callbacks trigger a refresh, so other scan callback types
            // are ignored. Task.Run moves the query off the callback thread, and its task is
            // discarded on purpose.
            _disposable.Add(callbackObservable.GetObservable<ScanCallback>()
                                              .Where(callback => callback.Type == ScanCallbackType.Completed ||
                                                                 callback.Type == ScanCallbackType.Cancel)
                                              .Subscribe(e =>
                                              {
                                                  _ = Task.Run(UpdateScanHistoryAsync);
                                              }));
        }

        public long ThreatsResolvedCount
        {
            get => _threatsResolvedCount;
            // The setters are private, so only UpdateScanHistoryAsync changes these values, and it
            // does so from service responses.
            private set => SetProperty(ref _threatsResolvedCount, value);
        }

        public long FilesScannedCount
        {
            get => _filesScannedCount;
            private set => SetProperty(ref _filesScannedCount, value);
        }

        public DateTimeOffset LastManualScanDate
        {
            get => _lastManualScanDate;
            private set => SetProperty(ref _lastManualScanDate, value);
        }

        public DateTimeOffset LastScanDate
        {
            get => _lastScanDate;
            private set => SetProperty(ref _lastScanDate, value);
        }

        public void Initialize()
        {
            // The registration result goes into the same bag as the callback subscription, so
            // Dispose releases both together.
            _disposable.Add(_communicationInvalidatedActions.RegisterAvAction(UpdateScanHistoryAsync));
        }

        public void Dispose() => _disposable.Dispose();

        private async Task UpdateScanHistoryAsync()
        {
            // ServiceCommunicationException is swallowed, so a failed refresh leaves all four
            // properties at their previous values and the caller is not told.
            try
            {
                // ConfigureAwait(false) means the property setters, and any change notifications
                // they raise, may run on a thread-pool thread rather than the caller's context.
                var scanHistory = await _serviceManagement.RequestAsync(new ScanHistoryQuery()).ConfigureAwait(false);

                // The four properties are assigned one after another, so an observer may briefly
                // see new counts alongside old dates.
                ThreatsResolvedCount = scanHistory.ThreatsResolvedCount;
                FilesScannedCount = scanHistory.FilesScannedCount;
                LastManualScanDate = scanHistory.LastManualScanDate;
                LastScanDate = scanHistory.LastScanDate;
            }
            catch (ServiceCommunicationException)
            {
            }
        }
    }
}
