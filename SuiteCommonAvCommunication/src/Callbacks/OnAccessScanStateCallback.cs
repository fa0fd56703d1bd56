using Calvotor.Abstractions.Engine;
using System.Runtime.Serialization;
using Calvotor.Abstractions.OnAccessScan;
using Foundation.Rpc;

namespace Suite.Common.Av.Communication.Callbacks;

/// <summary>
/// The On-Access Scan state callback.
/// </summary>
[DataContract]
public sealed record OnAccessScanStateCallback : Callback
{
    /// <summary>
    /// Gets a value indicating whether can be enabled.
    /// </summary>
    [DataMember]
    public bool CanBeEnabled { get; init; }

    /// <summary>
    /// Gets the disabled reason.
    /// </summary>
    [DataMember]
    public AvOnAccessDisabledReason DisabledReason { get; init; }

    /// <summary>
    /// Gets the engine state.
    /// </summary>
    [DataMember]
    public OnAccessEngineState EngineState { get; init; }

    /// <summary>
    /// Gets the scan state.
    /// </summary>
    [DataMember]
    public AvOnAccessScanState ScanState { get; init; }

    /// <summary>
    /// Gets the scan setting state.
    /// </summary>
    [DataMember]
    public AvOnAccessScanSettingState ScanSettingState { get; init; }
}
