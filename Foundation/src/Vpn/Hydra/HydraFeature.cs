/*
 * Holds the feature key under which the Hydra protocol is identified.
 */
using Foundation.Sdk.Features;

namespace Foundation.Vpn.Hydra
{
    public static class HydraFeature
    {
        public static readonly FeatureKey HydraProtocol = (FeatureKey)"{05B3349B-7E88-4BB5-881D-6E74E50CB158}"; //VPN_HYDRA_PROTOCOL
    }
}
