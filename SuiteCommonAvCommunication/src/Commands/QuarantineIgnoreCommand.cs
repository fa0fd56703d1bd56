/*
 * Command carrying a batch of quarantined items, taken in as an array and exposed as a collection,
 * and marked Elevated.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Rpc;
using Suite.Common.Communication;

namespace Suite.Common.Av.Communication.Commands;

/// <summary>
/// An array is stored in the ICollection member, so this known type lets the data contract
/// serializer handle it.
/// </summary>
[KnownType(typeof(IQuarantinedItem[]))]
[DataContract]
[Elevated]
public sealed class QuarantineIgnoreCommand : Command
{
    [DataMember]
    public ICollection<IQuarantinedItem> Items { get; init; }

    public QuarantineIgnoreCommand(IQuarantinedItem[] items)
    {
        Check.NotNull(items, nameof(items));
        Items = items;
    }
}
