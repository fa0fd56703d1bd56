/*
 * Elevated, serializable command that lists threat history entries to delete. The known type lets
 * an array of them travel behind the enumerable interface.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Foundation.Annotations;
using Foundation.Rpc;
using Suite.Common.Av;
using Suite.Common.Communication;

namespace Suite.Common.Av.Communication.Commands;

[DataContract]
[KnownType(typeof (ThreatItemInfo[]))]
[Elevated]
public sealed class ThreatHistoryDeleteCommand : Command
{
    readonly IEnumerable<ThreatItemInfo> items;
    
    public ThreatHistoryDeleteCommand(IEnumerable<ThreatItemInfo> items)
    {
        // The result of the check is discarded. The sequence is stored as given and is not
        // enumerated here.
        Check.NotNull(items, nameof (items));
        this.Items = items;
    }
    
    [DataMember]
    public IEnumerable<ThreatItemInfo> Items { get => this.items; init => this.items = value; }
}
