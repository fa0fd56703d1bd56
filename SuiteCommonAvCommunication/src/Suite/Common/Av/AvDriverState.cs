namespace Suite.Common.Av
{
    /// <summary>
    /// The state of an antivirus driver, as its service reports it.
    /// </summary>
    public enum AvDriverState
    {
        Unknown,
        Stopped,
        StartPending,
        StopPending,
        Running,
        ContinuePending,
        PausePending,
        Paused
    }
}
