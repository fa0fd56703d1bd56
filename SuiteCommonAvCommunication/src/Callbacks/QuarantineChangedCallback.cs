using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Foundation.Rpc;

namespace Suite.Common.Av.Communication.Callbacks;

/// <summary>
/// Represents a callback object that is sent from a service to client when an item in the quarantine is updated.
/// </summary>
[DataContract]
public sealed record QuarantineChangedCallback : Callback
{
    /// <summary>
    /// The updated quarantined items.
    /// </summary>
    [DataMember]
    public ICollection<IQuarantinedItem> Items { get; init; } = Array.Empty<IQuarantinedItem>();

    /// <summary>
    /// A value indicating whether removing or ignoring threats is in progress.
    /// </summary>
    [DataMember]
    public bool IsRemovingOrIgnoring { get; init; }
}
