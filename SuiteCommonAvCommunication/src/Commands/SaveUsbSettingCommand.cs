/*
 * Command carrying a USB settings object, which the constructor passes through Check.NotNull
 * before storing it as the only serialized member.
 */
using System.Runtime.Serialization;
using Foundation.Annotations;
using Foundation.Rpc;

namespace Suite.Common.Av.Communication.Commands;

[DataContract]
public sealed class SaveUsbSettingCommand : Command
{
    [DataMember]
    public UsbSettingElements Element { get; init; }

    public SaveUsbSettingCommand(UsbSettingElements element)
    {
        Element = Check.NotNull(element, nameof(element));
    }
}
