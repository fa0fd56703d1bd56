namespace Calvotor.Abstractions.OnDemandScan;

/// <summary>
/// Only on-demand scans can be Paused.
/// </summary>
public enum AvOnDemandScanState
{
    Inactive,

    Scanning,

    Paused,

    // The names the engine's and the service's callers use.
    NotRunning = Inactive,

    Completed = Inactive,

    Running = Scanning,

    PausedApplication = Paused,

    Stopping
}
