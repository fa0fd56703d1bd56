/*
 * Elevated, serializable command that adds one whitelist element. The element must pass
 * Check.NotNull when the command is constructed.
 */
using System.Runtime.Serialization;
using Foundation.Annotations;
using Foundation.Rpc;
using Suite.Common.Av;
using Suite.Common.Communication;

namespace Suite.Common.Av.Communication.Commands;

[Elevated]
[DataContract]
public sealed class WhitelistAddCommand : Command
{
    readonly WhitelistElement element;
    
    public WhitelistAddCommand(WhitelistElement element)
    {
        this.Element = Check.NotNull(element, nameof (element));
    }
    
    [DataMember]
    public WhitelistElement Element { get => this.element; init => this.element = value; }
}
