namespace Foundation.Vpn.Firewall
{
    /// <summary>
    /// Names of the quirks the VPN firewall reads.
    /// </summary>
    internal static class Constants
    {
        /// <summary>
        /// Overrides whether the local network stays reachable while the VPN is on.
        /// </summary>
        internal const string QUIRK_ORGANIZATION_ALLOW_LOCAL_NETWORK_ACCESS_K = "AllowLocalNetworkAccess";
    }
}
