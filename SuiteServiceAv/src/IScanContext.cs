using Suite.Common.Av;

namespace Suite.Service.Av;

/// <summary>
/// The options of the current on-demand scan and the actions to take after it.
/// </summary>
public interface IScanContext
{
    OnDemandScanType ScanType { get; set; }

    bool ShutdownAfterScan { get; set; }

    bool IsScheduleScan { get; set; }

    bool LogOffAfterScan { get; set; }

    bool CleanThreatsAfterScan { get; set; }

    bool ShutdownAfterScheduleScan { get; set; }
}
