/*
 * Response carrying schedule rules and a separate count; the rules default to an empty array and
 * Count defaults to 0.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Foundation.Rpc;
using Suite.Common.Scheduling;

namespace Suite.Common.Av.Communication.Queries;

[DataContract]
public sealed class ScanScheduleResponse : Response
{
    [DataMember]
    public ICollection<ScheduleRule> Schedule { get; init; }

    [DataMember]
    public int Count { get; init; }

    public ScanScheduleResponse()
    {
        // Array.Empty is fixed-size, so fill Schedule by assigning a new collection; calling Add
        // on the default throws NotSupportedException.
        Schedule = Array.Empty<ScheduleRule>();
    }
}
