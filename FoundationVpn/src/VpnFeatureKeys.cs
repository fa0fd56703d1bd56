using Foundation.Sdk.Features;

namespace Foundation.Vpn
{
    /// <summary>
    /// The VPN's feature keys, read as FeatureKey.Name.
    /// </summary>
    public static class VpnFeatureKeys
    {
        extension(FeatureKey)
        {
            /// <summary>Hydra connects through the V2.2 model for unified attempts.</summary>
            public static FeatureKey VpnEnableHydra_V2_2 => "VpnEnableHydra_V2_2";

            /// <summary>The Hydra backend is offered to every user.</summary>
            public static FeatureKey VpnEnableHydraBackendForAll => "VpnEnableHydraBackendForAll";

            /// <summary>WireGuard attempts in user mode authenticate with the user's password.</summary>
            public static FeatureKey UnifiedPasswordAuthentication => "UnifiedPasswordAuthentication";
        }
    }
}
