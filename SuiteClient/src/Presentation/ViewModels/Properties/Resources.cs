namespace Suite.Client.Presentation.ViewModels.Properties
{
    /// <summary>
    /// The view models' texts.
    /// </summary>
    internal static class Resources
    {
        public static string Dashboard => "Dashboard";

        public static string Identity => "Identity";

        public static string Profile => "Profile";

        public static string Privacy => "Privacy";

        public static string Settings => "Settings";

        public static string Quit => "Quit";

        /// <summary>
        /// The names under which the service lists the signatures and the engine in its engine details.
        /// </summary>
        public static string Client_Common_About_VirusSignatures => "Virus signatures";

        public static string Client_Common_About_Engine => "Antivirus engine";

        public static string Client_Common_DiagnosticAppEror => "The diagnostics tool could not be started: ";
    }
}
