/*
 * Provisioning reply with credentials, certificates, server and proxy lists, config and protocol.
 * CreateTime, ExpireTime and HydraRoutesJson have no data-member mark, so the payload does not
 * fill them.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Backend.UserApi.Misc;
using Backend.UserApi.Model.Provide;

namespace Backend.UserApi.Responses;

[DataContract]
public class ProvideResponse : BaseBackendResponse
{
    [DataMember(Name = "client_ip")]

    public string ClientIp { get; internal set; }

    public DateTime CreateTime { get; internal set; }

    public DateTime ExpireTime { get; internal set; }

    [DataMember(Name = "user_country")]
    public string UserCountry { get; internal set; }

    [DataMember(Name = "username")]
    public string UserName { get; internal set; }

    [DataMember(Name = "password")]
    public string Password { get; internal set; }

    /// <summary>
    /// Uses the hydra certificate when one was sent and falls back to the OpenVPN one; it is null
    /// when neither was sent.
    /// </summary>
    public string Certificate => HydraCertificate ?? OpenVpnCertificate;

    [DataMember(Name = "openvpn_cert")]
    public string OpenVpnCertificate { get; internal set; }

    [DataMember(Name = "hydra_cert")]
    public string HydraCertificate { get; internal set; }

    /// <summary>
    /// Parsed from the raw Protocol string each time it is read, not stored, so it follows any
    /// later change to Protocol.
    /// </summary>
    public ProtocolType ProtocolType => ProtocolType.Parse(Protocol);

    [DataMember(Name = "servers")]
    public IList<ProvidedServer> ProvidedServers { get; internal set; }

    [DataMember(Name = "proxy")]
    public IList<ProxyServer> ProxyServers { get; internal set; }

    [DataMember(Name = "config")]
    public Config Config { get; internal set; }

    [DataMember(Name = "protocol")]
    public string Protocol { get; internal set; }

    public string HydraRoutesJson { get; internal set; }
}
