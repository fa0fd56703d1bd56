/*
 * Defines the feature key that gates WireGuard connection-failure error reports.
 */
using Foundation.Sdk.Features;

namespace Suite.Service.Vpn.Features
{
    public static class VpnFeatures
    {
        public static readonly FeatureKey VpnConnectFailedReport = FeatureKey.ToFeatureKey(nameof(VpnConnectFailedReport));
    }
}
