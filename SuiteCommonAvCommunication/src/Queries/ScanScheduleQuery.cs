/*
 * Query carrying one OnDemandScanType value, which the constructor stores unchecked as its only
 * serialized member.
 */
using System.Runtime.Serialization;
using Foundation.Rpc;

namespace Suite.Common.Av.Communication.Queries;

[DataContract]
public sealed class ScanScheduleQuery : Query
{
    [DataMember]
    public OnDemandScanType ScanType { get; init; }

    public ScanScheduleQuery(OnDemandScanType scanType)
    {
        ScanType = scanType;
    }
}
