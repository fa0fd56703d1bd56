namespace Foundation.Vpn
{
    /// <summary>
    /// Where the routes of a connection come from.
    /// </summary>
    public enum VpnRoutesSource
    {
        None,
        Service,
        Configuration,
        NetworkRoutes,
        IncomingVpnConfigurationRoutes,
        UnifiedRoutes
    }
}
