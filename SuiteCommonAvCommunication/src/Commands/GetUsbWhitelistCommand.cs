/*
 * Command carrying one USB entry, which the constructor passes through Check.NotNull before
 * storing it as the only serialized member.
 */
using System.Runtime.Serialization;
using Foundation.Annotations;
using Foundation.Rpc;

namespace Suite.Common.Av.Communication.Commands;

[DataContract]
public sealed class GetUsbWhitelistCommand : Command
{
    [DataMember]
    public USBElements Element { get; init; }

    public GetUsbWhitelistCommand(USBElements element)
    {
        Element = Check.NotNull(element, nameof(element));
    }
}
