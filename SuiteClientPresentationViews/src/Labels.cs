namespace Suite.Client.Presentation.Views
{
    /// <summary>
    /// The views' own labels.
    /// </summary>
    internal static class Labels
    {
        public static string Quirks_Info_Some => "Some";

        public static string Quirks_Info_No => "No";

        /// <summary>
        /// {0} is a composite format slot for one argument, e.g. "Client quirks: No".
        /// </summary>
        public static string Quirks_Info_IsClientQuirksEnabled => "Client quirks: {0}";

        public static string Quirks_Info_IsServiceQuirksEnabled => "Service quirks: {0}";
    }
}
