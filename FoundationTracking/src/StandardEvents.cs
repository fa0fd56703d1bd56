namespace Foundation.Tracking
{
    /// <summary>
    /// Names of the media playback events.
    /// </summary>
    public static class StandardEvents
    {
        public const string MediaAssetPlayBegin = "media_asset_play_begin";
        public const string MediaAssetPlayEnd = "media_asset_play_end";
        public const string MediaAssetPlayHeartbeat = "media_asset_play_heartbeat";
        public const string MediaAssetPlaySeek = "media_asset_play_seek";
    }

    /// <summary>
    /// Names of the visit, page view and user properties.
    /// </summary>
    public static class StandardProperties
    {
        public const string VisitDuration = "visit_duration";
        public const string PageViewIndex = "page_view_index";
        public const string PageViewTime = "page_view_time";
        public const string PageViewUri = "page_view_uri";
        public const string User = "user";
    }
}
