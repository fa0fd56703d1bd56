/*
 * Supplies the VPN secure-wireless setting to settings reports as one key-value pair.
 */
using System.Collections.Generic;
using Foundation.Annotations;
using Suite.Service.Tracking;
using Suite.Service.Vpn.Settings;


namespace Suite.Service.Vpn.Reporting
{
    internal sealed class VpnSettingsReportAppender : ISettingsReportAppender
    {
        private readonly IVpnSettingsService _vpnSettingsService;

        public VpnSettingsReportAppender([NotNull] IVpnSettingsService vpnSettingsService)
        {
            Check.NotNull(vpnSettingsService, nameof(vpnSettingsService));

            _vpnSettingsService = vpnSettingsService;
        }


        public IEnumerable<KeyValuePair<string, object>> EnumerateSettings()
        {
            // As an iterator, this reads the setting each time the sequence is enumerated, not
            // when the appender is built, so reports show the current value.
            yield return new KeyValuePair<string, object>("Auto_Secure_WiFi", _vpnSettingsService.SecureWirelessConnections);
        }
    }
}
