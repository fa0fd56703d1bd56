using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using Foundation.Annotations;
using Foundation.Rpc;

namespace Suite.Common.Av.Communication.Commands;

/// <summary>
/// Replaces the whitelisted USB devices with the given ones.
/// </summary>
[DataContract]
public sealed class UpdateWhitelistedUSBCommand : Command
{
    [DataMember]
    public ObservableCollection<USBElements> WhitelistedUsb { get; init; }

    public UpdateWhitelistedUSBCommand(ObservableCollection<USBElements> whitelistedUsb)
    {
        WhitelistedUsb = Check.NotNull(whitelistedUsb, nameof(whitelistedUsb));
    }
}
