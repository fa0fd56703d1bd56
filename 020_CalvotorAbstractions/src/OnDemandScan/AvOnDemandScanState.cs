namespace Calvotor.Abstractions.OnDemandScan;

/// <summary>
/// Only on-demand scans can be Paused.
/// </summary>
public enum AvOnDemandScanState
{
    Inactive,

    Scanning,

    Paused
}
