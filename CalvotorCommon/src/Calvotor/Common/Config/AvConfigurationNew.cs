namespace Calvotor.Common.Config
{
    /// <summary>
    /// The antivirus service's configuration defaults.
    /// </summary>
    public static class AvConfigurationNew
    {
        /// <summary>
        /// The version the service runs as when no other is set.
        /// </summary>
        public const string DEFAULT_APP_VERSION = "1.0.0.0";

        /// <summary>
        /// The stage the service's configuration session runs in.
        /// </summary>
        public const string AV_SERVICE_SESSION_NAME = "Production";
    }
}
