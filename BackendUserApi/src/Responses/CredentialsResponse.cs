/*
 * Holds connection credentials from the backend: address, port, user name, password, location
 * labels and certificate data, each mapped from a lowercase or snake-case key.
 */
namespace Backend.UserApi.Responses;

using System.Runtime.Serialization;

using Misc;

using Newtonsoft.Json;
[DataContract]
public class CredentialsResponse : BaseBackendResponse
{
    public CredentialsResponse() : base() { }

    [DataMember(Name = "ip")]
    public string? Ip { get; internal set; }

    /// <summary>
    /// Port is read as a string, not a number.
    /// </summary>
    [DataMember(Name = "port")]
    public string? Port { get; internal set; }

    [DataMember(Name = "username")]
    public string? UserName { get; internal set; }

    [DataMember(Name = "password")]
    public string? Password { get; internal set; }

    [DataMember(Name = "country")]
    public string? Country { get; internal set; }

    [DataMember(Name = "name")]
    public string? Name { get; internal set; }

    /// <summary>
    /// Cert is a boolean, separate from the two certificate strings that follow.
    /// </summary>
    [DataMember(Name = "cert")]
    public bool Cert { get; internal set; }

    [DataMember(Name = "openvpn_cert")]
    public string? OpenVpnCertificate { get; internal set; }

    [DataMember(Name = "hydra_cert")]
    public string? HydraCertificate { get; internal set; }

    /// <summary>
    /// Has no DataMember, so it is not filled from the "protocol" key; only the Protocol string is.
    /// </summary>
    public ProtocolType ProtocolType { get; internal set; }

    [DataMember(Name = "protocol")]
    public string? Protocol { get; internal set; }
}
