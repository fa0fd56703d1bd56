namespace Suite.Client.Presentation.Properties
{
    /// <summary>
    /// The presentation's texts for application updates.
    /// </summary>
    internal static class Resources
    {
        /// <summary>
        /// The key of the system notification that offers a new version.
        /// </summary>
        public static string NewVersionAvailableNotificationKey => "NewVersionAvailable";

        public static string ApplicationUpdateNotificationTitle => "A new version is available";

        public static string NewVersionRequireRestartInstructions => "Install it now; the app restarts when the update is done.";

        public static string ApplicationUpdateMoreInformation => "More information";

        public static string Install => "Install";

        public static string ApplicationUpdateRevoked => "This update was withdrawn.";

        public static string ApplicationUpdateError => "An error stopped the update.";

        public static string ApplicationUpdateFailed => "The update could not be installed.";
    }
}
