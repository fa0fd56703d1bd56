/*
 * Command carrying a single quarantined item, which the constructor passes through Check.NotNull
 * and stores as its only serialized member.
 */
using System.Runtime.Serialization;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Rpc;
using Suite.Common.Communication;

namespace Suite.Common.Av.Communication.Commands;

[DataContract]
[Elevated]
public sealed class QuarantineIgnoreOneCommand : Command
{
    [DataMember]
    public IQuarantinedItem Item { get; init; }

    public QuarantineIgnoreOneCommand(IQuarantinedItem item)
    {
        Item = Check.NotNull(item, nameof(item));
    }
}
