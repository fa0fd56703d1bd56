/*
 * Pushes the on-access protection status to connected clients as one combined
 * OnAccessScanStateCallback. The constructor registers a factory that reads five live values from
 * the guard, the engine manager, the scan state provider and the setting provider. Initialize
 * hooks a change event on each of those sources, and every handler just calls Send on that same
 * registration. Dispose detaches the handlers and then releases the registration, so Initialize
 * belongs after construction and Dispose comes last.
 */
using System;
using Calvotor.Abstractions.Engine;
using Calvotor.Abstractions.OnAccessScan;
using Foundation.Annotations;
using Foundation.Composition;
using Foundation.Rpc.Server;
using Suite.Common.Av.Communication.Callbacks;

namespace Suite.Service.Av.Communication.Handlers.Callbacks
{
    internal sealed class OnAccessScanStateCallbackService : ICallbackService
    {
        private readonly IOnAccessEngineManager _onAccessEngineManager;
        private readonly IOnAccessScanStateProvider _onAccessScanStateProvider;
        private readonly IOnAccessScanSettingProvider _onAccessScanSettingProvider;
        private readonly IOnAccessGuard _onAccessGuard;
        private readonly ICallbackRegistration _registration;

        public OnAccessScanStateCallbackService(IOnAccessEngineManager onAccessEngineManager,
                                                IOnAccessScanStateProvider onAccessScanStateProvider,
                                                IOnAccessScanSettingProvider onAccessScanSettingProvider,
                                                IOnAccessGuard onAccessGuard,
                                                ICallbackRegistrar callbackRegistrar)
        {
            Check.NotNull(onAccessEngineManager, nameof(onAccessEngineManager));
            Check.NotNull(onAccessScanStateProvider, nameof(onAccessScanStateProvider));
            Check.NotNull(onAccessScanSettingProvider, nameof(onAccessScanSettingProvider));
            Check.NotNull(onAccessGuard, nameof(onAccessGuard));
            Check.NotNull(callbackRegistrar, nameof(callbackRegistrar));

            _onAccessEngineManager = onAccessEngineManager;

            _onAccessScanStateProvider = onAccessScanStateProvider;

            _onAccessScanSettingProvider = onAccessScanSettingProvider;

            _onAccessGuard = onAccessGuard;

            // The lambda reads the sources each time it runs, so a callback built later carries
            // the values of that moment, not those at construction. No snapshot is kept in fields.
            _registration = callbackRegistrar.Register(() => new OnAccessScanStateCallback {
                CanBeEnabled = _onAccessGuard.CanEnable,
                DisabledReason = _onAccessGuard.DisabledReason,
                EngineState = _onAccessEngineManager.State,
                ScanState = _onAccessScanStateProvider.State,
                ScanSettingState = _onAccessScanSettingProvider.State
            });
        }

        public void Initialize()
        {
            // The guard raises two separate events, so both are hooked. Leaving one out would let
            // clients keep a stale CanBeEnabled or DisabledReason.
            _onAccessGuard.CanEnableChanged += HandleCanEnableChanged;
            _onAccessGuard.DisabledReasonChanged += HandleDisabledReasonChanged;

            _onAccessEngineManager.StateChanged += HandleEngineStateChanged;

            _onAccessScanStateProvider.StateChanged += HandleStateChanged;

            _onAccessScanSettingProvider.StateChanged += HandleSettingStateChanged;
        }

        public void Dispose()
        {
            // Removal uses the same method groups as Initialize. Delegates made from the same
            // instance method compare equal, so they match; a lambda here would not remove the
            // handler.
            _onAccessGuard.CanEnableChanged -= HandleCanEnableChanged;
            _onAccessGuard.DisabledReasonChanged -= HandleDisabledReasonChanged;

            _onAccessEngineManager.StateChanged -= HandleEngineStateChanged;

            _onAccessScanStateProvider.StateChanged -= HandleStateChanged;

            _onAccessScanSettingProvider.StateChanged -= HandleSettingStateChanged;
            // The registration is released only after all handlers are detached, so later source
            // events no longer reach it.
            _registration.Dispose();
        }

        private void HandleCanEnableChanged(object sender, EventArgs e)
        {
            _registration.Send();
        }

        private void HandleDisabledReasonChanged(object sender, EventArgs e)
        {
            _registration.Send();
        }

        /// <summary>
        /// Like the other handlers, it ignores its event arguments, including the typed engine
        /// value, and only asks the registration to send.
        /// </summary>
        private void HandleEngineStateChanged(object sender, Foundation.Common.ValueChangedEventArgs<OnAccessEngineState> e)
        {
            _registration.Send();
        }

        private void HandleStateChanged(object sender, EventArgs e)
        {
            _registration.Send();
        }

        private void HandleSettingStateChanged(object sender, EventArgs e)
        {
            _registration.Send();
        }
    }
}
