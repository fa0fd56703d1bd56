namespace Suite.Client.Properties
{
    /// <summary>
    /// The client's texts for launching the companion apps.
    /// </summary>
    internal static class Resources
    {
        public static string TotalCleanerFailedToStartFormat => "The cleaner could not be started: {0}";

        /// <summary>
        /// The companion VPN app's arguments: the device hash and the refresh token, as given.
        /// </summary>
        public static string UltraVPNCommandLineArguments => "{0}";
    }
}
