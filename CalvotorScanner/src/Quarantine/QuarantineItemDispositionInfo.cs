/*
 * Pairs a Disposition with the Guid of a quarantine item as a data contract record, serializing
 * both init-settable members.
 */
using System;
using System.Runtime.Serialization;

namespace Calvotor.Scanner.Quarantine;

[DataContract]
internal record QuarantineItemDispositionInfo
{
    public QuarantineItemDispositionInfo(Disposition disposition, Guid quarantineItemId)
    {
        Disposition = disposition;
        QuarantineItemId = quarantineItemId;
    }

    [DataMember]
    public Disposition Disposition { get; init; }

    [DataMember]
    public Guid QuarantineItemId { get; init; }
}
