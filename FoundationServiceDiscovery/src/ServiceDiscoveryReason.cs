using Foundation.Common;

namespace Foundation.ServiceDiscovery
{
    /// <summary>
    ///     • Reasons sent with a section query, so the service can tell why a section is asked for.
    /// </summary>
    public static class ServiceDiscoveryReason
    {
        /// <summary>• The VPN's virtual location changed.</summary>
        public static readonly Reason VirtualLocationChange = new Reason(nameof(VirtualLocationChange));
    }
}
