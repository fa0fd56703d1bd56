/*
 * Serializable command that pairs a USB element with a USB name for the whitelist. Both values are
 * required at construction.
 */
using System;
using System.Runtime.Serialization;
using Foundation.Annotations;
using Foundation.Rpc;
using Suite.Common.Av;

namespace Suite.Common.Av.Communication.Commands;

[DataContract]
public sealed class SetUsbWhitelistCommand : Command
{
    readonly USBElements element;
    readonly String usbName;
    
    public SetUsbWhitelistCommand(USBElements element, String usbName)
    {
        // Each argument goes through Check.NotNull, and its result is what the command stores.
        this.Element = Check.NotNull(element, nameof (element));
        this.UsbName = Check.NotNull(usbName, nameof (usbName));
    }
    
    [DataMember]
    public USBElements Element { get => this.element; init => this.element = value; }
    
    [DataMember]
    public String UsbName { get => this.usbName; init => this.usbName = value; }
}
