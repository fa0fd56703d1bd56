using System.Runtime.Serialization;
using Foundation.Annotations;
using Foundation.Rpc;

namespace Suite.Common.Av.Communication.Commands;

/// <summary>
/// Asks the service to apply the given USB settings.
/// </summary>
[DataContract]
public sealed class UpdateUsbManagerCommand : Command
{
    [DataMember]
    public UsbSettingElements USBManager { get; init; }

    public UpdateUsbManagerCommand(UsbSettingElements usbManager)
    {
        USBManager = Check.NotNull(usbManager, nameof(usbManager));
    }
}
