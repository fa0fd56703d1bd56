namespace Suite.Service.Av;

/// <summary>
/// Why the current on-demand scan was last started, paused, resumed or stopped.
/// </summary>
public interface IOnDemandScanMetadata
{
    ScanActionMetadata StartMetadata { get; }

    ScanActionMetadata PauseMetadata { get; }

    ScanActionMetadata ResumeMetadata { get; }

    ScanActionMetadata StopMetadata { get; }
}
