namespace Suite.Client.Localization
{
    /// <summary>
    /// Texts of the antivirus scheduled-scan tab.
    /// </summary>
    public static class LocalizedStrings
    {
        public static class Antivirus
        {
            public static string AntivirusTabHeaderTitle => "Scheduled scan";

            public static string FullScan => "Full scan";

            public static string QuickScan => "Quick scan";

            public static string NotSetScanTime => "Set when the scan runs.";

            public static string ScanLocationsEmpty => "Select at least one drive to scan.";

            public static string ScheduleScanIsStarted => "The scan is scheduled.";

            public static string Build => "Daily at";

            /// <summary>
            /// Takes the number of minutes.
            /// </summary>
            public static string Every_minutes_label => "Every {0} minutes";

            public static string Weekly_at => "Every";

            /// <summary>
            /// Takes the number of hours and the word for hour or hours.
            /// </summary>
            public static string Every_hours_label => "Every {0} {1}";

            public static string At => "at";

            public static string Hour => "hour";

            public static string Hours => "hours";
        }
    }
}
