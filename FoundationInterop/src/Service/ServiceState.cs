namespace Foundation.Interop.Service
{
    /// <summary>
    /// The current state of a Windows service (SERVICE_STATUS.dwCurrentState); Unknown when it
    /// cannot be read, for instance because the service is not installed.
    /// </summary>
    public enum ServiceState
    {
        Unknown = 0,
        Stopped = 1,
        StartPending = 2,
        StopPending = 3,
        Running = 4,
        ContinuePending = 5,
        PausePending = 6,
        Paused = 7,
    }
}
