using System.Runtime.Serialization;
using Foundation.Rpc;

namespace Suite.Common.Av.Communication.Queries;

/// <summary>
///     The response detailing how many USB drives are currently attached to the machine
/// </summary>
[DataContract]
public class AttachedUSBDrivesCountResponse : Response
{
    /// <summary>
    ///     Default constructor with necessary elements
    /// </summary>
    /// <param name="count">Number of attached usb drives</param>
    public AttachedUSBDrivesCountResponse(int count)
    {
        // The count is stored as given; nothing here rejects a negative value. The init accessor
        // lets serializers and initializers overwrite it after construction.
        Count = count;
    }

    /// <summary>
    ///     Number of attached usb drives
    /// </summary>
    [DataMember]
    public int Count { get; init; }
}
