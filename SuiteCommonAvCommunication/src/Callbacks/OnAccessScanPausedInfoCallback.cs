using System.Runtime.Serialization;
using Calvotor.Abstractions.OnAccessScan;
using Foundation.Rpc;

namespace Suite.Common.Av.Communication.Callbacks;

/// <summary>
/// Record sent to clients about an On-Access Scan pause; PausedInfo defaults to
/// AvOnAccessScanPausedInfo.Empty.
/// </summary>
[DataContract]
public sealed record OnAccessScanPausedInfoCallback : Callback
{
    /// <summary>
    /// Information about On-Access Scan is paused.
    /// </summary>
    [DataMember]
    public AvOnAccessScanPausedInfo PausedInfo { get; init; } = AvOnAccessScanPausedInfo.Empty;

}
