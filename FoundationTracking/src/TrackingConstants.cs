namespace Foundation.Tracking
{
    public static class TrackingConstants
    {
        /// <summary>
        /// The property holding when the event happened, in Unix milliseconds.
        /// </summary>
        public const string PacketTimestamp = CommonEventPropertyNames.Time;

        public const string ViewEventName = CommonEventNames.UIView;

        public const string ViewActionEventName = CommonEventNames.UIClick;

        public const string ViewNotesEventField = CommonEventPropertyNames.Notes;
    }
}
