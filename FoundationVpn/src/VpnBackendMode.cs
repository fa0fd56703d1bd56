namespace Foundation.Vpn
{
    /// <summary>
    /// Which backend arrangement a connection attempt uses.
    /// </summary>
    public enum VpnBackendMode
    {
        V1,
        V2,
        Unified,
        Partner,
        UserMode,
        FortiNetworkRoutes,
        FortiUnifiedRoutes
    }
}
