/*
 * Keeps the SDK kill switch in step with the firewall. It copies the SDK kill switch state into a
 * shared block-filter flag. It turns the kill switch on or off when the module's Enabled setting
 * changes or when the was-connected flag turns false. OnInitialize syncs the flag from the current
 * SDK state before subscribing to the three change sources, and OnCleanup detaches the same three
 * handlers. Either shared flag may be missing from the catalog; in that case reads give false and
 * writes are dropped.
 */
using System.Globalization;
using NLog;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Common.Data;
using Foundation.Firewall.Modules;
using UnifiedSDK.Tunnel;
using UnifiedSDK.Tunnel.Model;
using UnifiedSDK.Tunnel.Model.Common;

namespace Foundation.Vpn.Firewall.KillSwitch
{
    [FirewallModuleEnabledWhen(FirewallModuleEnabledConditions.UnifiedSdk)]
    internal sealed class UnifiedSdkKillSwitchFirewallModule : FirewallModuleBase
    {
        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

        private readonly IVpnSessionEvents _vpnSessionEvents;
        private readonly IValuable<Bool> _blockFilterState;
        private readonly IValuable<Bool> _wasConnected;
        private readonly IVpnStateInfo _vpnStateInfo;
        private readonly IKillSwitchFirewallModulePropertiesInternal _moduleProperties;

        public override FirewallModulePriority Priority => FirewallModulePriority.SdkKillSwitch;
        private IKillSwitchFirewallModulePropertiesInternal ModuleProperties => _moduleProperties;
        private bool BlockFilterState
        {
            get => (bool?)_blockFilterState?.Value ?? false;
            set
            {
                if (_blockFilterState == null)
                {
                    return;
                }

                _blockFilterState.Value = value;
            }
        }
        private bool WasConnected => (bool?)_wasConnected?.Value ?? false;

        public UnifiedSdkKillSwitchFirewallModule(
            IKillSwitchFirewallModulePropertiesInternal moduleProperties,
            IValueProviderCatalog valueProviderCatalog,
            IVpnSessionEvents vpnSessionEvents,
            IVpnStateInfo vpnStateInfo
        )
        {
            _vpnSessionEvents = Check.NotNull(vpnSessionEvents, nameof(vpnSessionEvents));
            _moduleProperties = Check.NotNull(moduleProperties, nameof(moduleProperties));
            _vpnStateInfo = Check.NotNull(vpnStateInfo, nameof(vpnStateInfo));
            Check.NotNull(valueProviderCatalog, nameof(valueProviderCatalog));

            // The result of TryGetValuable is ignored. A failed lookup leaves the field null, and
            // every use below checks for null.
            valueProviderCatalog.Get<Bool>(BoolValues.BlockFilterState).TryGetValuable(out var blockFilterState);
            _blockFilterState = blockFilterState;
            valueProviderCatalog.Get<Bool>(BoolValues.WasConnected).TryGetValuable(out var wasConnected);
            _wasConnected = wasConnected;
        }

        #region FirewallModuleBase

        protected override void OnInitialize()
        {
            Logger.Trace("Attaching KillSwitchFirewallModule");

            // Syncing before subscribing makes the flag reflect the current SDK state even if no
            // StateChanged event fires afterwards.
            UpdateBlockFilterState(SdkProvider.Firewall.Killswitch.State);

            ModuleProperties.EnabledChanged += KillSwitchProperties_EnabledChanged;
            SdkProvider.Firewall.Killswitch.StateChanged += SdkKillswitchModule_StateChanged;
            if (_wasConnected != null)
            {
                _wasConnected.ValueChanged += WasConnected_Changed;
            }
        }

        private void UpdateBlockFilterState(State e)
        {
            // Only State.Enable sets the flag; any other state clears it.
            BlockFilterState = e == State.Enable;
        }

        private void SdkKillswitchModule_StateChanged(object sender, ModuleStateChangedEventArgs e)
        {
            Logger.Trace(CultureInfo.InvariantCulture, "{0} {1} changed: {2}", "SdkKillswitchModule", "state", e.State);

            UpdateBlockFilterState(e.State);
        }

        protected override void OnCleanup()
        {
            Logger.Trace($"Detaching KillSwitchFirewallModule");

            // Removes exactly the handlers added in OnInitialize, with the same null check on the
            // was-connected value.
            ModuleProperties.EnabledChanged -= KillSwitchProperties_EnabledChanged;
            SdkProvider.Firewall.Killswitch.StateChanged -= SdkKillswitchModule_StateChanged;
            if (_wasConnected != null)
            {
                _wasConnected.ValueChanged -= WasConnected_Changed;
            }
        }

        private void KillSwitchProperties_EnabledChanged(object sender, Foundation.Common.ValueEventArgs<bool> e)
        {
            Logger.Trace(CultureInfo.InvariantCulture, "{0} {1} changed: {2}", "KillSwitchProperties", "value", e.Value);

            ApplyKillSwitchEnabled(e.Value);
        }

        private void ApplyKillSwitchEnabled(bool e)
        {
            var killSwitch = SdkProvider.Firewall.Killswitch;
            // Nothing happens when the SDK already matches the request, so repeated events cause
            // no extra Enable or Disable calls.
            if (killSwitch.IsEnabled != e)
            {
                if (e)
                {
                    // Enabling takes effect only while the VPN is Connected. For example, a
                    // request to enable while disconnected leaves the kill switch off and makes no
                    // SDK call.
                    if (_vpnStateInfo.State == VpnState.Connected)
                    {
                        Logger.Trace("The session is already active - enabling the kill switch");
                        killSwitch.Enable();
                    }
                }
                else
                {
                    Logger.Trace("The kill switch has been explicitly disabled");
                    // Once the states differ, disabling happens regardless of the VPN state.
                    killSwitch.Disable();
                }
            }
        }

        private void WasConnected_Changed(object sender, Foundation.Common.ValueEventArgs<Bool> e)
        {
            Logger.Trace(CultureInfo.InvariantCulture, "{0} {1} changed: {2}", "WasConnected", "value", e.Value);
            // Only a change to false acts, and it goes through ApplyKillSwitchEnabled, so the kill
            // switch is disabled only if it is currently enabled. A change to true is just logged.
            if (!(bool)e.Value)
            {
                ApplyKillSwitchEnabled(false);
            }
        }

        #endregion

    }
}
