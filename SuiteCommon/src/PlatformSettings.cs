namespace Suite.Common
{
    /// <summary>
    /// Names of the installation's settings in the system data container.
    /// </summary>
    internal static class PlatformSettings
    {
        /// <summary>
        /// The distribution channel the installer recorded.
        /// </summary>
        public const string ChannelKey = "Channel";
    }
}
