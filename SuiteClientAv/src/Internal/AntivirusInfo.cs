/*
 * Keeps a change-notifying client-side view of the antivirus engine: whether it is up to date,
 * when it was last updated, its per-engine detail items, and the states of two on-access drivers.
 * Engine-info callbacks feed the update fields and the details list as they arrive. Driver states
 * are pulled by a service query, and only from the action registered with the
 * communication-invalidated actions. That action first queries driver states and then waits for
 * the next engine-info callback. The subscription and the registration share one bag, so disposing
 * the object ends both.
 */
using System;
using System.Threading.Tasks;
using Calvotor.Abstractions.Engine;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Common.Collections;
using Foundation.Common.Data;
using Foundation.Common.Reactive;
using Foundation.Rpc;
using Foundation.Rpc.Client;
using Suite.Client.Av.Communication;
using Suite.Client.Communication;
using Suite.Common.Av;
using Suite.Common.Av.Communication.Callbacks;
using Suite.Common.Av.Communication.Queries;
using Suite.Common.Communication;
using Suite.Common.Communication.Callbacks;

namespace Suite.Client.Av.Internal {
    internal sealed class AntivirusInfo : NotifyPropertyChanged, IAntivirusInfo, IDisposable {
        private readonly IServiceManagement _serviceManagement;
        /// <summary>
        /// Holds the callback subscription and the invalidation registration together so that
        /// Dispose releases both in one call.
        /// </summary>
        private readonly DisposableBag _bag = new DisposableBag(1);
        /// <summary>
        /// Exposed read-only through EngineInfoDetails; only HandleUpdateInfoCallback changes its
        /// contents.
        /// </summary>
        private readonly ObservableList<EngineInfoDetailsItem> _engineInfoDetails =
            new ObservableList<EngineInfoDetailsItem>();

        private AvDriverState _onAccessMiniFilterDriverState;
        private AvDriverState _onAccessSecurityEnhancementDriverState;
        private bool _isUpToDate;
        private DateTimeOffset? _updatedAt;

        public AntivirusInfo(
            IServiceManagement serviceManagement,
            ICommunicationInvalidatedActions communicationInvalidatedActions,
            ICallbackObservable callbackObservable
        ) {
            Check.NotNull(serviceManagement, nameof(serviceManagement));
            Check.NotNull(callbackObservable, nameof(callbackObservable));
            Check.NotNull(communicationInvalidatedActions, nameof(communicationInvalidatedActions));

            _serviceManagement = serviceManagement;
            // Starts as true, so the engine is reported as up to date until the first engine-info
            // callback says otherwise.
            _isUpToDate = true;

            // The same observable serves both the subscription and the wait for the next callback
            // inside the registered action.
            var observable = callbackObservable.GetObservable<AvEngineInfoCallback>();
            _bag.Add(observable.Subscribe(HandleUpdateInfoCallback));
            // Driver states are fetched only in this action, not in the constructor, so they keep
            // their default values until it runs.
            _bag.Add(communicationInvalidatedActions.RegisterAvAction(async () => {
                await FetchDriversStatesAsync().ConfigureAwait(false);
                // The action completes only after a fresh engine-info callback arrives, and the
                // subscription above also passes that callback to HandleUpdateInfoCallback.
                await observable.GetNextAsync().ConfigureAwait(false);
            }));
        }

        public AvDriverState OnAccessMiniFilterDriverState {
            get => _onAccessMiniFilterDriverState;
            private set => SetProperty(ref _onAccessMiniFilterDriverState, value);
        }

        public AvDriverState OnAccessSecurityEnhancementDriverState {
            get => _onAccessSecurityEnhancementDriverState;
            private set => SetProperty(ref _onAccessSecurityEnhancementDriverState, value);
        }

        public bool IsUpToDate {
            get => _isUpToDate;
            private set => SetProperty(ref _isUpToDate, value);
        }

        public DateTimeOffset? AvUpdatedAt {
            get => _updatedAt;
            private set => SetProperty(ref _updatedAt, value);
        }

        public IObservableReadOnlyCollection<EngineInfoDetailsItem> EngineInfoDetails => _engineInfoDetails;


        public void Dispose() {
            _bag.Dispose();
        }

        private async Task FetchDriversStatesAsync() {
            // A ServiceCommunicationException from the query is swallowed, so both driver
            // properties keep their previous values; other exceptions reach the registered action.
            try {
                var driversStatesResponse = await _serviceManagement
                    .RequestAsync(new AvDriversStatesQuery())
                    .ConfigureAwait(false);

                OnAccessMiniFilterDriverState = driversStatesResponse.OnAccessMiniFilterDriverState;
                OnAccessSecurityEnhancementDriverState = driversStatesResponse.OnAccessSecurityEnhancementDriverState;
            } catch (ServiceCommunicationException) {
            }
        }

        /// <summary>
        /// Takes all three values from the callback at once, and the details list is replaced
        /// wholesale rather than merged.
        /// </summary>
        private void HandleUpdateInfoCallback(AvEngineInfoCallback e) {
            IsUpToDate = e.IsUpToDate;
            AvUpdatedAt = e.UpdatedAt;
            _engineInfoDetails.Reset(e.Details);
        }
    }
}
