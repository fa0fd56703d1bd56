/*
 * Command carrying one quarantined item plus a free-text user note, both serialized, and marked
 * Elevated.
 */
using System.Runtime.Serialization;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Rpc;
using Suite.Common.Communication;

namespace Suite.Common.Av.Communication.Commands;

[DataContract]
[Elevated]
public sealed class QuarantineIgnoreOneAndReportCommand : Command
{
    [DataMember]
    public IQuarantinedItem Item { get; init; }

    [DataMember]
    public string UserNote { get; init; }

    public QuarantineIgnoreOneAndReportCommand(IQuarantinedItem item, string userNote)
    {
        Check.NotNull(item, nameof(item));
        Item = item;
        // Only the item is checked; a null or empty note is stored exactly as given.
        UserNote = userNote;
    }
}
