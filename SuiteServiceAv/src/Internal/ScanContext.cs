/*
 * A mutable holder for the options of one on-demand scan: which scan type runs, whether the scan
 * is scheduled, and what happens afterward (shutting down, logging off, cleaning threats, plus a
 * separate shutdown flag for scheduled scans). Each property only reads and writes its own backing
 * field, with no checks or links between the flags.
 */
using Suite.Common.Av;

namespace Suite.Service.Av.Internal;

internal sealed class ScanContext : IScanContext
{
    private OnDemandScanType _scanType;
    private bool _shutdownAfterScan;
    private bool _isScheduleScan;
    private bool _logOffAfterScan;
    private bool _cleanThreatsAfterScan;
    private bool _shutdownAfterScheduleScan;

    public OnDemandScanType ScanType
    {
        get => _scanType;
        set => _scanType = value;
    }

    public bool ShutdownAfterScan
    {
        get => _shutdownAfterScan;
        set => _shutdownAfterScan = value;
    }

    public bool IsScheduleScan
    {
        get => _isScheduleScan;
        set => _isScheduleScan = value;
    }

    public bool LogOffAfterScan
    {
        get => _logOffAfterScan;
        set => _logOffAfterScan = value;
    }

    public bool CleanThreatsAfterScan
    {
        get => _cleanThreatsAfterScan;
        set => _cleanThreatsAfterScan = value;
    }

    public bool ShutdownAfterScheduleScan
    {
        get => _shutdownAfterScheduleScan;
        set => _shutdownAfterScheduleScan = value;
    }
}
