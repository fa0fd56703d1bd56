using Foundation.Sdk.Features;

namespace Foundation.Firewall.NetFilter
{
    public static class NetFilterFeatures
    {
        /// <summary>
        /// When on, the legacy filtering engine filters traffic and the NetFilter driver is not
        /// loaded.
        /// </summary>
        public static readonly FeatureKey EnableLegacyFilteringEngine = (FeatureKey)nameof(EnableLegacyFilteringEngine);
    }
}
