namespace Foundation.Firewall.NetFilter
{
    /// <summary>
    /// The messages of this library.
    /// </summary>
    internal static class Resources
    {
        /// <summary>
        /// Given by EnsureReady when the legacy filtering engine feature is on.
        /// </summary>
        internal static string NetFilterSdkDisabledError => "The NetFilter SDK is disabled: the legacy filtering engine is in use.";

        internal static string NetFilterDriverNotAvailableError => "The NetFilter driver is not available.";
    }
}
