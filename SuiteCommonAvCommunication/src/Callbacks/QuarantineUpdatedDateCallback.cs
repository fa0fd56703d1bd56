using System;
using System.Runtime.Serialization;
using Foundation.Rpc;

namespace Suite.Common.Av.Communication.Callbacks;

/// <summary>
/// Represents a callback object that is sent from a service to client when the quarantine's updated date is changed.
/// </summary>
[DataContract]
public sealed record QuarantineUpdatedDateCallback : Callback
{
    /// <summary>
    /// Gets the DateTime when the Quarantine was updated.
    /// </summary>
    [DataMember]
    public DateTimeOffset UpdatedDate { get; init; }
}
