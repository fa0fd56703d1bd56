using System;
using System.Runtime.Serialization;
using Foundation.Rpc;

namespace Suite.Common.Av.Communication.Queries;

/// <summary>
///     The response for the machine protection state
/// </summary>
[DataContract]
public sealed class MachineProtectionStateResponse : Response
{

    /// <summary>
    ///     The time of the last full scan.
    /// </summary>
    [DataMember]
    public DateTimeOffset? LastFullScanTime { get; init; }
}
