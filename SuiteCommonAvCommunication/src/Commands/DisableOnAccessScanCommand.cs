/*
 * Command carrying a single TimeSpan duration as its only serialized member, and it is marked
 * Elevated.
 */
using System;
using System.Runtime.Serialization;
using Foundation.Rpc;
using Suite.Common.Communication;

namespace Suite.Common.Av.Communication.Commands;

[DataContract]
[Elevated]
public sealed class DisableOnAccessScanCommand : Command
{
    [DataMember]
    public TimeSpan Duration { get; init; }

    public DisableOnAccessScanCommand(TimeSpan duration)
    {
        // No range check is made, so a zero or negative span is stored unchanged.
        Duration = duration;
    }
}
