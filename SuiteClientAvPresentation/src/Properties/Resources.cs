namespace Suite.Client.Av.Presentation.Properties
{
    /// <summary>
    /// Texts of the antivirus notifications: scan results, terminated threats and USB drives.
    /// </summary>
    internal static class Resources
    {
        /// <summary>
        /// Header for every scan-completed notification, whatever the threat count.
        /// </summary>
        public static string Scan_Notification_Header_Text => "Scan finished";

        public static string Scan_Notification_Item_Text_NoThreatsFound => "No threats were found.";

        /// <summary>
        /// Used when exactly one quarantined threat is counted; two or more use the formatted text
        /// below.
        /// </summary>
        public static string Scan_Notification_Item_Text_OneThreatFound => "One threat was found and moved to quarantine.";

        /// <summary>
        /// Takes the number of threats.
        /// </summary>
        public static string Scan_Notification_Item_Text_MultipleThreatsFound => "{0} threats were found and moved to quarantine.";

        public static string ThreatTerminated_Notification_Header_Text => "Threat blocked";

        /// <summary>
        /// Shown for every terminated process; the shortened executable path follows as a separate
        /// line.
        /// </summary>
        public static string ThreatTerminated_Notification_Item_Text_OneThreatFound => "A program behaving like ransomware was stopped.";

        /// <summary>
        /// Followed by the drive, then by the recommendation.
        /// </summary>
        public static string AskUsbScanNotificationText => "A USB drive was connected: ";

        /// <summary>
        /// Starts with a period, so it follows the drive text directly with no punctuation in
        /// between.
        /// </summary>
        public static string AskUsbScanNotificationRecommendation => ". We recommend scanning it.";

        public static string AskUsbScanNotificationShortText => "Scan the drive now?";

        public static string AskUsbScanNotificationScanButtonText => "Scan";

        public static string OngoingScanAntivirusNotificationText => "A scan is already running; the USB drive will be scanned after it.";

        public static string DelayedUsbScanAntivirusNotificationText => "The USB drive will be scanned when the current scan ends.";

        public static string MenuGroup_Home => "Home";

        public static string ProtectionStatus => "Protection status";

        public static string ProtectionTipText => "Threats found by scans wait in quarantine until you delete or restore them.";

        public static string ProtectionTipButton => "Got it";
    }
}
