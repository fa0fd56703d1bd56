namespace Suite.Service
{
    /// <summary>
    /// Names the service and its plugins share.
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// The antivirus plugin module's name.
        /// </summary>
        public const string Av = "Av";

        /// <summary>
        /// The client's process name (its executable without the extension), as the client
        /// launcher starts it.
        /// </summary>
        public const string SuiteProcessName = "Selrebex.Extensions.SuiteSDK";

        /// <summary>
        /// The quirks files beside the service, each copied without its extension.
        /// </summary>
        public const string QuirksFilesMask = "*.quirk";

        /// <summary>
        /// The name the VPN plugin's task queues log under.
        /// </summary>
        public const string ComponentName = "Suite.Service.Vpn";

        /// <summary>
        /// The engine package that carries the malware definitions.
        /// </summary>
        public const string DatabasePackageName = "Database";

        /// <summary>
        /// Keys of the VPN plugin's stored settings.
        /// </summary>
        public static class Settings
        {
            public const string SecureUnsafeHotspots = "SecureUnsafeHotspots";

            public const string IsSecuredHotspotsNotification = "IsSecuredHotspotsNotification";
        }
    }
}
