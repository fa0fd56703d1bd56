/*
 * WireGuard update reply whose only field is the ttl value.
 */
using System.Runtime.Serialization;

namespace Backend.UserApi.Responses;

[DataContract]
public class WireguardUpdateResponse : BaseResponse
{
    [DataMember(Name = "ttl")]
    public long TTL { get; internal set; }
}
