namespace Suite.Client.Av.Presentation
{
    /// <summary>
    /// Automation ids of the antivirus tray entries; the tray appender keys its buttons by them.
    /// </summary>
    internal static class AccessibilityProperties
    {
        /// <summary>
        /// Each id is its field's own name through nameof. Renaming a field therefore changes the
        /// AutomationId that the tray entry is keyed and found by.
        /// </summary>
        public static readonly AccessibilityProperty ClientWindow_AV_ProtectButton = new AccessibilityProperty(nameof(ClientWindow_AV_ProtectButton));

        public static readonly AccessibilityProperty ClientWindow_AV_ProtectionSeparator = new AccessibilityProperty(nameof(ClientWindow_AV_ProtectionSeparator));

        public static readonly AccessibilityProperty ClientWindow_AV_Pause_Button = new AccessibilityProperty(nameof(ClientWindow_AV_Pause_Button));

        public static readonly AccessibilityProperty ClientWindow_AV_Resume_Button = new AccessibilityProperty(nameof(ClientWindow_AV_Resume_Button));

        public static readonly AccessibilityProperty ClientWindow_AV_Stop_Button = new AccessibilityProperty(nameof(ClientWindow_AV_Stop_Button));

        public static readonly AccessibilityProperty ClientWindow_AV_ScanProgress_Button = new AccessibilityProperty(nameof(ClientWindow_AV_ScanProgress_Button));

        public static readonly AccessibilityProperty ClientWindow_AV_ActionsSeparator = new AccessibilityProperty(nameof(ClientWindow_AV_ActionsSeparator));

        /// <summary>
        /// Holds one id fixed at construction. AutomationId has no setter, so the value never
        /// changes afterwards.
        /// </summary>
        internal sealed class AccessibilityProperty
        {
            public AccessibilityProperty(string automationId)
            {
                AutomationId = automationId;
            }

            public string AutomationId { get; }
        }
    }
}
