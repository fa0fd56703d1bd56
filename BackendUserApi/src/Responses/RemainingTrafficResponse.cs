/*
 * Traffic quota reply: the four traffic counts come from named keys as 64-bit values, while
 * IsUnlimited is not read from the payload.
 */
using System.Runtime.Serialization;

namespace Backend.UserApi.Responses;

[DataContract]
public class RemainingTrafficResponse : BaseBackendResponse
{
    public bool IsUnlimited { get; internal set; }

    [DataMember(Name = "traffic_start")]
    public long TrafficStart { get; internal set; }

    [DataMember(Name = "traffic_limit")]
    public long TrafficLimit { get; internal set; }

    [DataMember(Name = "traffic_used")]
    public long TrafficUsed { get; internal set; }

    [DataMember(Name = "traffic_remaining")]
    public long TrafficRemaining { get; internal set; }
}
