using Backend.UserApi.Misc;
using System.Runtime.Serialization;

namespace Backend.UserApi.Responses
{
    /// <summary>
    /// Response for the credentials endpoint.
    /// </summary>
    [DataContract]
    public class CredentialsResponse : BaseBackendResponse
    {
        /// <summary>
        /// Gets ip address of the server.
        /// </summary>
        [DataMember(Name="ip")]
        public string Ip { get; internal set; }

        /// <summary>
        /// Gets port of the server.
        /// </summary>
        [DataMember(Name="port")]
        public string Port { get; internal set; }

        /// <summary>
        /// Gets user name for login to the server.
        /// </summary>
        [DataMember(Name="username")]
        public string UserName { get; internal set; }

        /// <summary>
        /// Gets password for login to the server.
        /// </summary>
        [DataMember(Name="password")]
        public string Password { get; internal set; }

        /// <summary>
        /// Gets country code of the server.
        /// </summary>
        [DataMember(Name="country")]
        public string Country { get; internal set; }

        /// <summary>
        /// Gets name of the server.
        /// </summary>
        [DataMember(Name="name")]
        public string Name { get; internal set; }

        /// <summary>
        /// Gets a flag that indicats the need of a server certificate.
        /// </summary>
        [DataMember(Name="cert")]
        public bool Cert { get; internal set; }

        /// <summary>
        /// Gets openvpn certificate.
        /// </summary>
        [DataMember(Name="openvpn_cert")]
        public string OpenVpnCertificate { get; internal set; }

        /// <summary>
        /// Gets hydra certificate.
        /// </summary>
        [DataMember(Name="hydra_cert")]
        public string HydraCertificate { get; internal set; }

        /// <summary>
        /// Not a data member, so deserialization never sets it; it has to be filled separately,
        /// apparently from Protocol.
        /// </summary>
        public ProtocolType ProtocolType { get; internal set; }

        /// <summary>
        /// Raw protocol name from the server, kept as text so an unknown value does not break
        /// deserialization.
        /// </summary>
        [DataMember(Name="protocol")]
        public string Protocol { get; internal set; }
    }
}
