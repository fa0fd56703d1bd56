namespace Suite.Client.Av
{
    /// <summary>
    /// Texts of the antivirus client: the stop-scan confirmation and the first-scan options.
    /// </summary>
    public static class Strings
    {
        /// <summary>
        /// Caption of the tray entry that asks to stop a running scan. It leads to the Scan_Stop
        /// confirmation below.
        /// </summary>
        public static string Tray_StopScan_Caption => "Stop scan";

        public static string Scan_Stop_Caption => "Stop the scan?";

        public static string Scan_Stop_Message => "The scan will end before all files are checked.";

        public static string Scan_Stop_Button_Yes => "Stop";

        public static string Scan_Stop_Button_No => "Continue";

        public static string GenericCancelButtonCaption => "Cancel";

        /// <summary>
        /// These are the choices of the first-scan scheduling prompt, listed from nearest to
        /// furthest.
        /// </summary>
        public static string SchedulerPage_Later_Option => "Tomorrow";

        public static string SchedulerPage_3Days_Option => "In 3 days";

        public static string SchedulerPage_1Week_Option => "In a week";
    }
}
