using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Foundation.Rpc;

namespace Suite.Common.Av.Communication.Callbacks;

/// <summary>
/// Record sent to clients with the threats of the running scan; Id stays Guid.Empty and the
/// collection empty unless the sender sets them.
/// </summary>
[DataContract]
public sealed record CurrentScanThreatsCallback : Callback
{
    /// <summary>
    /// Gets the current SCAN identifier.
    /// </summary>
    [DataMember]
    public Guid Id { get; init; } = Guid.Empty;

    /// <summary>
    /// Gets the currently quarantined threats.
    /// </summary>
    [DataMember]
    public ICollection<IQuarantinedItem> QuarantinedThreats { get; init; } = Array.Empty<IQuarantinedItem>();

}
