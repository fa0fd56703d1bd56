/*
 * Command carrying a collection of USB entries and a separate count, both serialized and set only
 * through the constructor or object initializers.
 */
using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using Foundation.Annotations;
using Foundation.Rpc;

namespace Suite.Common.Av.Communication.Commands;

[DataContract]
public sealed class DeleteUsbWhitelistCommand : Command
{
    [DataMember]
    public ObservableCollection<USBElements> Element { get; init; }

    [DataMember]
    public int Count { get; init; }

    public DeleteUsbWhitelistCommand(ObservableCollection<USBElements> element, int count)
    {
        Element = Check.NotNull(element, nameof(element));
        // Count is stored as given; nothing ties it to the number of items in Element, so the two
        // can disagree.
        Count = count;
    }
}
