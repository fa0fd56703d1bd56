/*
 * Lets the VPN auto connect or reconnect when the stored was-connected-manually value is true,
 * whatever the network's safety. The value is resolved once from the catalog in the constructor,
 * which throws if it is absent, and it is read fresh on every check. CanConnect accepts
 * application start and the network and Wi-Fi triggers, and CanReconnect accepts application
 * updated and resume from sleep. Each maps its source to a connection reason, and any other case
 * returns the default result.
 */
using System;
using System.Globalization;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Common.Data;
using Foundation.Vpn;
using Foundation.Vpn.Auto;
using Foundation.Vpn.Auto.Connect;
using Foundation.Vpn.Auto.Reconnect;
using Foundation.Vpn.Auto.Triggers;
using Foundation.Vpn.Service;

namespace Suite.Service.Vpn.AutoConnectDisconnect
{
    internal sealed class WasConnectedManualCondition : IVpnAutoConnectCondition, IVpnAutoReconnectCondition
    {
        private readonly IValuable<Bool> _wasManuallyConnected;

        public WasConnectedManualCondition(IValueProviderCatalog valueProviderCatalog)
        {
            Check.NotNull(valueProviderCatalog, nameof(valueProviderCatalog));

            if (!valueProviderCatalog.Get<Bool>(ValueIds.VpnWasConnectedManuallyValueId).TryGetValuable(out var wasManuallyConnected))
            {
                throw new InvalidOperationException(
                    string.Format(CultureInfo.InvariantCulture, "Can't find {0} IValuable value.", ValueIds.VpnWasConnectedManuallyValueId));
            }

            _wasManuallyConnected = wasManuallyConnected;
        }

        public bool IsInnermost => true;

        public ConditionResult CanConnect(VpnAutoConnectDisconnectTriggerSource source)
        {
            // Default answer, built from IsInnermost and null, returned when the flag is false or
            // the source is not listed.
            ConditionResult result = new(IsInnermost, null);

            // WasManuallyConnected is true
            if (_wasManuallyConnected.Value && source is
                VpnAutoConnectDisconnectTriggerSource.ApplicationStart or           // Application->
                VpnAutoConnectDisconnectTriggerSource.NewIPAddress or               // Network->
                VpnAutoConnectDisconnectTriggerSource.WifiVisible or
                VpnAutoConnectDisconnectTriggerSource.WifiChanged or
                VpnAutoConnectDisconnectTriggerSource.WifiSecuredTransition)
            {
                // ApplicationStart maps to AutomaticOther with detail Application. The other four
                // accepted sources share the plain Network reason; for example, WifiChanged yields
                // Network with Result true.
                var reason = source switch
                {
                    VpnAutoConnectDisconnectTriggerSource.ApplicationStart => VpnConnectionReason.AutomaticOther with { Detail = VpnConnectionReasonOption.Application },
                    _ => VpnConnectionReason.Network
                };

                result = result with
                {
                    Reason = reason,
                    Result = true
                };
            }

            return result;
        }

        public ConditionResult CanReconnect(VpnAutoConnectDisconnectTriggerSource source)
        {
            // Default answer, returned when the flag is false or the source is neither reconnect
            // trigger.
            ConditionResult result = new(IsInnermost, null);

            // WasManuallyConnected is true
            if (_wasManuallyConnected.Value && source is VpnAutoConnectDisconnectTriggerSource.ApplicationUpdated or VpnAutoConnectDisconnectTriggerSource.ResumeFromSleep)
            {
                // The enclosing check admits only two sources, so the discard arm can only be
                // ResumeFromSleep, giving Sleep; ApplicationUpdated gives ApplicationRun.
                var reason = source switch
                {
                    VpnAutoConnectDisconnectTriggerSource.ApplicationUpdated => VpnConnectionReason.ApplicationRun,
                    _ => VpnConnectionReason.Sleep
                };

                result = result with
                {
                    Reason = reason,
                    Result = true
                };
            }

            return result;
        }
    }
}
