/*
 * Describes a provisioning result. Credentials, certificates, the server and proxy lists, config
 * and protocol come from DataMember-named payload keys. CreateTime, ExpireTime and HydraRoutesJson
 * have no DataMember and keep their defaults unless code in this assembly sets them. Certificate
 * and ProtocolType are computed from the stored strings on each read. There is no OnDeserializing
 * hook, so the servers and proxy lists stay null when their keys are missing.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Backend.UserApi.Misc;
using Backend.UserApi.Model.Provide;
using Newtonsoft.Json;

namespace Backend.UserApi.Responses {
    [DataContract]
    public class ProvideResponse : BaseBackendResponse {
        string clientIp;
        DateTime createTime;
        DateTime expireTime;
        string userCountry;
        string userName;
        string password;
        string openVpnCertificate;
        string hydraCertificate;
        IList<ProvidedServer> providedServers;
        IList<ProxyServer> proxyServers;
        ProvideConfig config;
        string protocol;
        string hydraRoutesJson;

        [DataMember(Name = "client_ip")]
        public string ClientIp {
            get => clientIp;
            internal set => clientIp = value;
        }

        /// <summary>
        /// Without a DataMember this keeps DateTime's default value, DateTime.MinValue, until it is
        /// set internally.
        /// </summary>
        public DateTime CreateTime {
            get => createTime;
            internal set => createTime = value;
        }

        public DateTime ExpireTime {
            get => expireTime;
            internal set => expireTime = value;
        }

        [DataMember(Name = "user_country")]
        public string UserCountry {
            get => userCountry;
            internal set => userCountry = value;
        }

        [DataMember(Name = "username")]
        public string UserName {
            get => userName;
            internal set => userName = value;
        }

        [DataMember(Name = "password")]
        public string Password {
            get => password;
            internal set => password = value;
        }

        /// <summary>
        /// Prefers the Hydra certificate and falls back to the OpenVPN one only when
        /// HydraCertificate is null. For example, a payload with openvpn_cert but no hydra_cert
        /// yields the OpenVPN text, while an empty hydra_cert string still wins over it.
        /// </summary>
        public string Certificate => HydraCertificate ?? OpenVpnCertificate;
        
        [DataMember(Name = "openvpn_cert")]
        public string OpenVpnCertificate {
            get => openVpnCertificate;
            internal set => openVpnCertificate = value;
        }

        [DataMember(Name = "hydra_cert")]
        public string HydraCertificate {
            get => hydraCertificate;
            internal set => hydraCertificate = value;
        }

        /// <summary>
        /// Parsed again from Protocol on every access, so it follows any later change to Protocol.
        /// </summary>
        public ProtocolType ProtocolType => ProtocolType.Parse(Protocol);
        
        [DataMember(Name = "servers")]
        public IList<ProvidedServer> ProvidedServers {
            get => providedServers;
            internal set => providedServers = value;
        }

        [DataMember(Name = "proxy")]
        public IList<ProxyServer> ProxyServers {
            get => proxyServers;
            internal set => proxyServers = value;
        }
        
        [DataMember(Name = "config")]
        public ProvideConfig Config {
            get => config;
            internal set => config = value;
        }

        [DataMember(Name = "protocol")]
        public string Protocol {
            get => protocol;
            internal set => protocol = value;
        }

        /// <summary>
        /// Not a DataMember, so it is never filled from the payload and stays null until code in
        /// this assembly assigns it.
        /// </summary>
        public string HydraRoutesJson {
            get => hydraRoutesJson;
            internal set => hydraRoutesJson = value;
        }

        public ProvideResponse() {
        }
    }
}
