using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using Foundation.Annotations;
using Foundation.Rpc;

namespace Suite.Common.Av.Communication.Queries;

/// <summary>
///     The response a list of attached USB devices including whether or not they are blocked or not
/// </summary>
[DataContract]
public sealed class AttachedUSBResponse : Response
{
    /// <summary>
    ///     Default constructor with necessary elements
    /// </summary>
    /// <param name="elements">List of attached USB devices</param>
    public AttachedUSBResponse(ReadOnlyCollection<USBElements> elements)
    {
        // A null list is rejected at construction, but the init accessor can still replace it
        // afterwards. An empty collection is accepted and means no attached devices.
        Elements = Check.NotNull(elements);
    }

    /// <summary>
    ///     List of attached USB devices
    /// </summary>
    [DataMember]
    public ReadOnlyCollection<USBElements> Elements { get; init; }
}
