using Foundation.Annotations;

namespace Foundation.Vpn
{
    /// <summary>
    /// What a connection attempt is asked for: where to, and which protections to apply.
    /// </summary>
    public sealed class VpnOptions
    {
        public VpnOptions([NotNull] VpnLocation virtualLocation)
        {
            VirtualLocation = Check.NotNull(virtualLocation, nameof(virtualLocation));
        }

        public VpnLocation VirtualLocation { get; }

        /// <summary>
        /// An authorization string to use as it is; null lets the protocol build one.
        /// </summary>
        public string AuthorizationString { get; set; }

        public bool KillSwitch { get; set; }

        public bool EnableIPLeakPrevention { get; set; }

        public bool LocalNetworkAccess { get; set; }

        public bool EnableRouteDomains { get; set; }

        public bool EnableBypassDomains { get; set; }
    }
}
