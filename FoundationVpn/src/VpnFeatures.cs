using Foundation.Sdk.Features;

namespace Foundation.Vpn
{
    /// <summary>
    /// Feature switches of the VPN.
    /// </summary>
    public static class VpnFeatures
    {
        /// <summary>The VPN itself.</summary>
        public static readonly FeatureKey Vpn = "Vpn";

        /// <summary>The user may choose the virtual location.</summary>
        public static readonly FeatureKey SelectLocations = "Vpn.SelectLocations";
    }
}
