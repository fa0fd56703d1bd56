using Suite.Client.Consent;

namespace Suite.Client.Av.Presentation
{
    /// <summary>
    /// Handle user consent persistence. To keep it unique, start every consent element with a unique word.
    /// For instance, a show or hide a Home card would go as: Home.CardName or Home.Card.Newsfeed
    /// </summary>
    public static class UserConsentIdentities
    {
        /// <summary>
        /// Defines a user consent identity that represents the user consent for showing old antivirus on demand scan result screen.
        /// </summary>
        public static readonly UserConsentIdentity AntivirusShowOnDemandScanResult = UserConsentIdentity.Create("Antivirus.ShowOnDemandScanResult");

        /// <summary>
        /// A user consent identity for skipping the second scan scheduling on install after the first scan due to be threat found.
        /// </summary>
        public static readonly UserConsentIdentity SkipScheduleFirstScan = UserConsentIdentity.Create("Antivirus.MainEducation.SkipScheduleFirstScan");

        /// <summary>
        /// Defines a user consent identity for scheduling a second scan after the main education finish with at least 1 threat found
        /// </summary>
        public static readonly UserConsentIdentity ScheduleFirstScan = UserConsentIdentity.Create("Antivirus.MainEducation.ScheduleFirstScan");

        /// <summary>
        /// Defines a user consent identity that represents the user consent for antivirus view requires user attention, where a user can check the settings.
        /// </summary>
        public static readonly UserConsentIdentity AntivirusRequiresAttention = UserConsentIdentity.Create("Antivirus.CheckSettings");

        /// <summary>
        /// Defines a user consent identity that represents the user consent for showing the education main video
        /// </summary>
        public static readonly UserConsentIdentity MainEducation = UserConsentIdentity.Create("Antivirus.MainEducation");

        /// <summary>
        /// Defines a user consent identity for the onboarding page that presents real-time protection.
        /// </summary>
        public static readonly UserConsentIdentity RealtimeEducation = UserConsentIdentity.Create("Antivirus.RealtimeEducation");
    }
}
