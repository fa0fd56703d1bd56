using System.Runtime.Serialization;
using Foundation.Rpc;

namespace Suite.Common.Av.Communication.Queries;

/// <summary>
///     Response for the AV Log off, and power off after scan settings
/// </summary>
[DataContract]
public sealed class AvSettingsResponse : Response
{
    /// <summary>
    ///     True if the settings has a shut down after the scan enabled and false if not.
    /// </summary>
    [DataMember]
    public bool ShutdownAfterScan { get; init; }

    /// <summary>
    ///        True if the settings has a shut down after the scan schedule finishes scan enabled and false if not.
    /// </summary>
    [DataMember]
    public bool ShutdownAfterScheduleScan { get; init; }

    /// <summary>
    ///     True if settings has a log off after the scan enabled and false if not.
    /// </summary>
    [DataMember]
    public bool LogOffAfterScan { get; init; }
}
