/*
 * WireGuard connect reply that derives from BaseResponse rather than BaseBackendResponse. Every
 * property maps to a snake_case key and covers the session, the server key, the tunnel addresses
 * with their prefix lengths, the endpoint and the timers.
 */
using System.Runtime.Serialization;

namespace Backend.UserApi.Responses;

[DataContract]
public class WireguardConnectResponse : BaseResponse
{
    [DataMember(Name = "session_id")]
    public string SessionId { get; internal set; }

    [DataMember(Name = "server_public_key")]
    public string ServerPublicKey { get; internal set; }

    [DataMember(Name = "internal_ip")]
    public string InternalIP { get; internal set; }

    /// <summary>
    /// Held as a string, like the IPv6 length below, so it needs converting before any arithmetic
    /// on it.
    /// </summary>
    [DataMember(Name = "internal_ip_len")]
    public string InternalIPLength { get; internal set; }

    [DataMember(Name = "internal_ip6")]
    public string InternalIPv6 { get; internal set; }

    [DataMember(Name = "internal_ip6_len")]
    public string InternalIPv6Length { get; internal set; }

    [DataMember(Name = "connect_ip")]
    public string ConnectIP { get; internal set; }

    [DataMember(Name = "connect_port")]
    public int ConnectPort { get; internal set; }

    [DataMember(Name = "connect_ip6")]
    public string ConnectIPv6 { get; internal set; }

    /// <summary>
    /// These three are 64-bit integers kept exactly as sent, with no unit conversion done here.
    /// </summary>
    [DataMember(Name = "rx_timeout")]
    public long RXTimeout { get; internal set; }

    [DataMember(Name = "persistent_keepalive")]
    public long PersistentKeepalive { get; internal set; }

    [DataMember(Name = "ttl")]
    public long TTL { get; internal set; }
}
