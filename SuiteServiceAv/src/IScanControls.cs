using System.Collections.Generic;
using System.Threading.Tasks;
using Suite.Common.Av;

namespace Suite.Service.Av;

/// <summary>
/// Starts, pauses, resumes and stops the on-demand scan, recording why each action happened.
/// </summary>
public interface IScanControls
{
    Task StartScanAsync(OnDemandScanType scanType, IReadOnlyCollection<string> paths, ScanActionMetadata metadata, bool isScheduled);

    Task StartScanAsync(OnDemandScanType scanType, IReadOnlyCollection<string> paths, ScanActionMetadata metadata);

    Task ResumeScanAsync(ScanActionMetadata metadata);

    Task PauseScanAsync(ScanActionMetadata metadata);

    Task StopScanAsync(ScanActionMetadata metadata);
}
