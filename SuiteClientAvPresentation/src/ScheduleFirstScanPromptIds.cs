namespace Suite.Client.Av.Presentation
{
    /// <summary>
    /// Automation ids of the first-scan prompt and its buttons; they also serve as its captions'
    /// resource keys.
    /// </summary>
    internal static class AutomationIds
    {
        public const string ScheduleFirstScanPrompt = "ScheduleFirstScanPrompt";

        public const string ScheduleFirstScanPromptRemindLater = "ScheduleFirstScanPrompt_RemindLater";

        public const string ScheduleFirstScanPromptSchedule = "ScheduleFirstScanPrompt_Schedule";
    }

    /// <summary>
    /// Tracking keys of the first-scan prompt and its buttons.
    /// </summary>
    internal static class TrackingIds
    {
        public const string ScheduleFirstScanPrompt = "ScheduleFirstScanPrompt";

        public const string ScheduleFirstScanPromptRemindLater = "ScheduleFirstScanPrompt.RemindLater";

        public const string ScheduleFirstScanPromptSchedule = "ScheduleFirstScanPrompt.Schedule";
    }
}
