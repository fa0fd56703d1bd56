namespace Suite.Client.Presentation.Tracking
{
    /// <summary>
    /// The note names under which a visited link is reported.
    /// </summary>
    public static class TrackingNoteKeys
    {
        public const string Url = "url";
        public const string Partner = "partner";
    }
}
