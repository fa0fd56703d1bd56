/*
 * Data contracts for a proxy endpoint and the header values that go with it. ProxyServer holds
 * IPv4 and IPv6 addresses, port, SNI and a nested ProxyServerHeaders. Both types have internal
 * setters and build ToString from their StringifyIncluded properties.
 */
using Backend.UserApi.Attributes;
using Backend.UserApi.Extensions;
using System.Runtime.Serialization;

namespace Backend.UserApi.Model.Provide
{
    [DataContract]
    public class ProxyServer
    {
        public ProxyServer() { }

        /// <summary>
        /// address4 and address6 are stored as Ipv4 and Ipv6, and the port stays a string, unlike
        /// ProvidedServer.
        /// </summary>
        public ProxyServer(string address4, string address6, string sni, string port, ProxyServerHeaders headers)
        {
            Ipv4      = address4;
            Ipv6      = address6;
            Sni       = sni;
            Port      = port;
            Headers   = headers;
        }

        [DataMember(Name = "ip4")]
        [StringifyIncluded]
        public string Ipv4 { get; internal set; }

        [DataMember(Name = "ip6")]
        [StringifyIncluded]
        public string Ipv6 { get; internal set; }

        [DataMember(Name = "port")]
        [StringifyIncluded]
        public string Port { get; internal set; }

        [DataMember(Name = "sni")]
        [StringifyIncluded]
        public string Sni { get; internal set; }

        /// <summary>
        /// Serialized as a nested object under the headers key.
        /// </summary>
        [DataMember(Name = "headers")]
        [StringifyIncluded]
        public ProxyServerHeaders Headers { get; internal set; }

        public override string ToString()
        {

            var attributes = this.AttributesToString();

            return "(" + attributes + ")";
        }
    }

    /// <summary>
    /// Header values whose JSON keys are HTTP-style names such as Proxy-Authorization and X-Type.
    /// These names are not valid C# identifiers, so they are mapped through DataMember names.
    /// </summary>
    [DataContract]
    public class ProxyServerHeaders
    {
        public ProxyServerHeaders() { }

        public ProxyServerHeaders(string proxyAuthorization, string type, string protocol)
        {
            ProxyAuthorization = proxyAuthorization;
            Type               = type;
            Protocol           = protocol;
        }

        /// <summary>
        /// The authorization value is not StringifyIncluded, so it stays out of ToString output.
        /// </summary>
        [DataMember(Name = "Proxy-Authorization")]
        public string ProxyAuthorization { get; internal set; }

        [DataMember(Name = "X-Type")]
        [StringifyIncluded]
        public string Type { get; internal set; }

        [DataMember(Name = "X-Protocol")]
        [StringifyIncluded]
        public string Protocol { get; internal set; }

        public override string ToString()
        {

            var attributes = this.AttributesToString();

            return "(" + attributes + ")";
        }
    }
}
