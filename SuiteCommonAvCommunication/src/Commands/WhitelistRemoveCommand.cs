/*
 * Elevated, serializable command that removes one whitelist element. The element must pass
 * Check.NotNull when the command is constructed.
 */
using System.Runtime.Serialization;
using Foundation.Annotations;
using Foundation.Rpc;
using Suite.Common.Av;
using Suite.Common.Communication;

namespace Suite.Common.Av.Communication.Commands;

[DataContract]
[Elevated]
public sealed class WhitelistRemoveCommand : Command
{
    readonly WhitelistElement element;
    
    public WhitelistRemoveCommand(WhitelistElement element)
    {
        this.Element = Check.NotNull(element, nameof (element));
    }
    
    [DataMember]
    public WhitelistElement Element { get => this.element; init => this.element = value; }
}
