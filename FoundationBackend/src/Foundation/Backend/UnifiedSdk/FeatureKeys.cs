using Foundation.Sdk.Features;

namespace Foundation.Backend.UnifiedSdk
{
    /// <summary>
    /// The partner backend client's feature keys.
    /// </summary>
    public static class FeatureKeys
    {
        /// <summary>
        /// Secure streaming sets the backend provider's HTTP handler itself; the client leaves it.
        /// </summary>
        public static FeatureKey IsSecureStreamingEnabled => "IsSecureStreamingEnabled";
    }
}
