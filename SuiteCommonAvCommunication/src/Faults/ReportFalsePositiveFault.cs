/*
 * Fault carrying one Reason value, stored unchecked; unlike the commands, this class is not
 * sealed.
 */
using System.Runtime.Serialization;
using Foundation.Common;
using Foundation.Rpc;

namespace Suite.Common.Av.Communication.Faults;

[DataContract]
public class ReportFalsePositiveFault : Fault
{
    [DataMember]
    public Reason Reason { get; init; }

    public ReportFalsePositiveFault(Reason reason)
    {
        Reason = reason;
    }
}
