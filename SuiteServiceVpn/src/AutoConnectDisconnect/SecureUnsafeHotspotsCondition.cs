/*
 * Lets the auto connect and reconnect logic start the VPN only when the secure-unsafe-hotspots
 * setting is on and the current wireless network is reported unsafe. The setting is resolved once
 * from the value catalog in the constructor. Its Value is read on every check, so later changes
 * are seen. CanConnect reacts to Wi-Fi visible, setting-changed and application-start triggers,
 * and CanReconnect reacts to application-updated and resume-from-sleep triggers. Every other case
 * returns the default result built from IsInnermost and null.
 */
using System;
using System.Globalization;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Common.Data;
using Foundation.Networking;
using Foundation.Vpn;
using Foundation.Vpn.Auto;
using Foundation.Vpn.Auto.Connect;
using Foundation.Vpn.Auto.Reconnect;
using Foundation.Vpn.Auto.Triggers;

namespace Suite.Service.Vpn.AutoConnectDisconnect
{
    /// <summary>
    /// Checks if Connection is SECURE or UNSAFE hotspots.
    /// It will allow to Connect or Reconnect only when network is Unsafe.
    /// </summary>
    internal sealed class SecureUnsafeHotspotsCondition : IVpnAutoConnectCondition, IVpnAutoReconnectCondition
    {
        private readonly INetworkSecurityService _networkSecurityService;
        private readonly IValuable<Bool> _isSecureUnsafeHotspotsEnabled;

        public SecureUnsafeHotspotsCondition(INetworkSecurityService networkSecurityService, IValueProviderCatalog valueProviderCatalog)
        {
            Check.NotNull(valueProviderCatalog, nameof(valueProviderCatalog));
            _networkSecurityService = Check.NotNull(networkSecurityService, nameof(networkSecurityService));

            // Throws while constructing if the setting isn't registered in the catalog, so a
            // missing setting surfaces here rather than during a check.
            if (!valueProviderCatalog.Get<Bool>(Constants.Settings.SecureUnsafeHotspots).TryGetValuable(out var isSecureUnsafeHotspotsEnabled))
            {
                throw new InvalidOperationException(
                    string.Format(CultureInfo.InvariantCulture, "Can't find {0} IValuable value.", Constants.Settings.SecureUnsafeHotspots));
            }

            _isSecureUnsafeHotspotsEnabled = isSecureUnsafeHotspotsEnabled;
        }

        /// <summary>
        /// Passed into every result this class builds.
        /// </summary>
        public bool IsInnermost => true;

        public ConditionResult CanConnect(VpnAutoConnectDisconnectTriggerSource source)
        {
            // Default answer, returned unchanged whenever either check below fails.
            ConditionResult result = new(IsInnermost, null);

            // SecureUnsafeHotspots option is turned ON
            if (_isSecureUnsafeHotspotsEnabled.Value && 
                (source is VpnAutoConnectDisconnectTriggerSource.WifiVisible or VpnAutoConnectDisconnectTriggerSource.SecureUnsafeHotspotsChanged or VpnAutoConnectDisconnectTriggerSource.ApplicationStart))
            {
                // Connection state is UNSAFE
                if (_networkSecurityService.IsCurrentWirelessNetworkSafe() is false)
                {
                    // Reached only when the safety check returns exactly false. The
                    // with-expression copies the default result, setting Result true and a Network
                    // reason whose Detail is NetworkUnSafe. Example: setting on, source
                    // WifiVisible and network unsafe give this result; a safe network gives the
                    // default.
                    result = result with
                    {
                        Reason = VpnConnectionReason.Network with
                        {
                            Detail = VpnConnectionReasonOption.NetworkUnSafe
                        },
                        Result = true
                    };
                }
            }

            return result;
        }

        /// <summary>
        /// Same pattern as CanConnect, but for the reconnect sources ApplicationUpdated and
        /// ResumeFromSleep, and with detail NetworkUnSafeReconnect.
        /// </summary>
        public ConditionResult CanReconnect(VpnAutoConnectDisconnectTriggerSource source)
        {
            ConditionResult result = new(IsInnermost, null);

            // SecureUnsafeHotspots option is turned ON
            if (_isSecureUnsafeHotspotsEnabled.Value && (source is VpnAutoConnectDisconnectTriggerSource.ApplicationUpdated or VpnAutoConnectDisconnectTriggerSource.ResumeFromSleep))
            {
                // Connection state is UNSAFE
                if (_networkSecurityService.IsCurrentWirelessNetworkSafe() is false)
                {
                    // Example: setting on, source ResumeFromSleep and network unsafe give Result
                    // true with NetworkUnSafeReconnect. Source WifiVisible gives the default here,
                    // even on an unsafe network.
                    result = result with
                    {
                        Reason = VpnConnectionReason.Network with
                        {
                            Detail = VpnConnectionReasonOption.NetworkUnSafeReconnect
                        },
                        Result = true
                    };
                }
            }

            return result;
        }
    }
}
