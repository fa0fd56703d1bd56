namespace Suite.Service.Av;

/// <summary>
/// Records the reasons <see cref="IOnDemandScanMetadata"/> reports.
/// </summary>
internal interface IOnDemandScanMetadataInternal
{
    void SetStartMetadata(ScanActionMetadata metadata);

    void SetPauseMetadata(ScanActionMetadata metadata);

    void SetResumeMetadata(ScanActionMetadata metadata);

    void SetStopMetadata(ScanActionMetadata metadata);
}
