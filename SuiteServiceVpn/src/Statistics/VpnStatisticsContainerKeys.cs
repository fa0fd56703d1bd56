namespace Suite.Service.Vpn.Statistics
{
    /// <summary>
    /// Keys of the session statistics in their data container.
    /// </summary>
    internal static class VpnStatisticsContainerKeys
    {
        public const string ActiveSession = nameof(ActiveSession);
    }
}
