/*
 * Allows an automatic VPN disconnect when the secure-unsafe-hotspots setting is on, the
 * secured-hotspots-notification flag is off, and the trigger is a new IP address, a Wi-Fi change
 * or a Wi-Fi secured transition. Both flags are looked up once in the constructor, which throws if
 * either is missing. Their current Values are read on each call. Unlike the connect condition, it
 * does not query network security itself.
 */
using System;
using System.Globalization;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Common.Data;
using Foundation.Vpn;
using Foundation.Vpn.Auto;
using Foundation.Vpn.Auto.Disconnect;
using Foundation.Vpn.Auto.Triggers;

namespace Suite.Service.Vpn.AutoConnectDisconnect
{
    /// <summary>
    /// Checks if Connection is SECURE or UNSAFE hotspots.
    /// It will allow to disconnect only when network is Secure.
    /// </summary>
    internal sealed class UnsecureSafeHotspotsDisconnectCondition : IVpnAutoDisconnectCondition
    {
        private readonly IValuable<Bool> _isSecureUnsafeHotspotsEnabled; // Used to check option
        private readonly IValuable<Bool> _isSecuredHotspotsNotification; // Used to check if it is in SECURE HOTSPOT

        public UnsecureSafeHotspotsDisconnectCondition(IValueProviderCatalog valueProviderCatalog)
        {
            Check.NotNull(valueProviderCatalog, nameof(valueProviderCatalog));

            // The lookups run in order, so if both values are missing the message names the
            // SecureUnsafeHotspots setting.
            if (!valueProviderCatalog.Get<Bool>(Constants.Settings.SecureUnsafeHotspots).TryGetValuable(out var isSecureUnsafeHotspotsEnabled))
            {
                throw new InvalidOperationException(
                    string.Format(CultureInfo.InvariantCulture, "Can't find {0} IValuable value.", Constants.Settings.SecureUnsafeHotspots));
            }

            if (!valueProviderCatalog.Get<Bool>(Constants.Settings.IsSecuredHotspotsNotification).TryGetValuable(out var isSecuredHotspotsNotification))
            {
                throw new InvalidOperationException(
                    string.Format(CultureInfo.InvariantCulture, "Can't find {0} IValuable value.", Constants.Settings.IsSecuredHotspotsNotification));
            }

            _isSecureUnsafeHotspotsEnabled = isSecureUnsafeHotspotsEnabled;
            _isSecuredHotspotsNotification = isSecuredHotspotsNotification;
        }

        public bool IsInnermost => true;

        public ConditionResult CanDisconnect(VpnAutoConnectDisconnectTriggerSource source)
        {
            // Default answer, returned for every case the check below rejects.
            ConditionResult result = new(IsInnermost, null);

            // SecureUnsafeHotspots option is turned ON AND Connection state is SECURE
            if (_isSecureUnsafeHotspotsEnabled.Value && !_isSecuredHotspotsNotification.Value &&
                source is VpnAutoConnectDisconnectTriggerSource.NewIPAddress or VpnAutoConnectDisconnectTriggerSource.WifiChanged or VpnAutoConnectDisconnectTriggerSource.WifiSecuredTransition)
            {
                // The is ... or ... or ... is one pattern bound to source, so the && chain applies
                // to the whole list. Example: setting on, notification flag off and source
                // WifiChanged give Result true with detail NetworkDisconnect. With the
                // notification flag on, every source gives the default.
                result = result with
                {
                    Reason = VpnConnectionReason.Network with
                    {
                        Detail = VpnConnectionReasonOption.NetworkDisconnect
                    },
                    Result = true
                };
            }

            return result;
        }
    }
}
