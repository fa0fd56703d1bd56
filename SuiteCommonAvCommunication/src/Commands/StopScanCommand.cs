/*
 * Serializable command that stops a running scan and carries only the reason for the request.
 */
using System.Runtime.Serialization;
using Foundation.Common;
using Foundation.Rpc;

namespace Suite.Common.Av.Communication.Commands;

[DataContract]
public sealed class StopScanCommand : Command
{
    readonly Reason reason;
    
    public StopScanCommand(Reason reason)
    {
        this.Reason = reason;
    }
    
    [DataMember]
    public Reason Reason { get => this.reason; init => this.reason = value; }
}
