/*
 * Response with two scan counters, two timestamps and a scheduled-scan flag. No constructor is
 * declared, so all of them are set through object initializers.
 */
using System;
using System.Runtime.Serialization;
using Foundation.Rpc;

namespace Suite.Common.Av.Communication.Queries;

[DataContract]
public sealed class ScanHistoryResponse : Response
{
    [DataMember]
    public long ThreatsResolvedCount { get; init; }

    [DataMember]
    public long FilesScannedCount { get; init; }

    /// <summary>
    /// Any date left unset keeps default(DateTimeOffset), which is DateTimeOffset.MinValue, and any
    /// count left unset stays 0.
    /// </summary>
    [DataMember]
    public DateTimeOffset LastScanDate { get; init; }

    [DataMember]
    public DateTimeOffset LastManualScanDate { get; init; }

    [DataMember]
    public bool IsScheduledScan { get; init; }
}
