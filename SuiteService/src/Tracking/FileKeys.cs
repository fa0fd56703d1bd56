namespace Suite.Service.Tracking
{
    /// <summary>
    /// Names of the fields of an event the installer leaves for the service to track.
    /// </summary>
    internal static class FileKeys
    {
        public const string EventName = nameof(EventName);

        public const string EventParams = nameof(EventParams);

        public const string ETrackerToken = nameof(ETrackerToken);

        public const string NetworkInfo = nameof(NetworkInfo);
    }
}
