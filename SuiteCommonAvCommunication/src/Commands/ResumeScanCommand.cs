/*
 * Command carrying one Reason value, which the constructor stores unchecked as its only serialized
 * member.
 */
using System.Runtime.Serialization;
using Foundation.Common;
using Foundation.Rpc;

namespace Suite.Common.Av.Communication.Commands;

[DataContract]
public sealed class ResumeScanCommand : Command
{
    [DataMember]
    public Reason Reason { get; init; }

    public ResumeScanCommand(Reason reason)
    {
        Reason = reason;
    }
}
