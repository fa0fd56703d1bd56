/*
 * Data contract for a server entry in provide results: address, optional IPv4 and IPv6, country,
 * name and port, each bound to a JSON key by DataMember. Setters are internal, so outside the
 * assembly values come only from the constructors or deserialization. ToString lists the
 * StringifyIncluded properties in parentheses.
 */
using Backend.UserApi.Attributes;
using Backend.UserApi.Extensions;
using Backend.UserApi.Misc;
using System.Runtime.Serialization;

namespace Backend.UserApi.Model.Provide
{
    [DataContract]
    public class ProvidedServer
    {
        public ProvidedServer() { }

        /// <summary>
        /// Leaves IPv4 and IPv6 null; use the six-argument overload to set them.
        /// </summary>
        public ProvidedServer(string address, string country, string name, int port)
        {
            Address     = address;
            Country     = country;
            Name        = name;
            Port        = port;
        }
        
        public ProvidedServer(string address, string ipv4, string ipv6, string country, string name, int port)
        {
            Address   = address;
            Country   = country;
            Name      = name;
            Port      = port;
            IPv4      = ipv4;
            IPv6      = ipv6;
        }

        [DataMember(Name = "address")]
        [StringifyIncluded]
        public string Address { get; internal set; }
        
        [DataMember(Name = "ipv4")]
        [StringifyIncluded]
        public string IPv4 { get; internal set; }
        
        [DataMember(Name = "ipv6")]
        [StringifyIncluded]
        public string IPv6 { get; internal set; }
        
        [DataMember(Name = "country")]
        [StringifyIncluded]
        public string Country { get; internal set; }

        [DataMember(Name = "name")]
        [StringifyIncluded]
        public string Name { get; internal set; }

        /// <summary>
        /// Port is an int here, while ProxyServer keeps its port as a string.
        /// </summary>
        [DataMember(Name = "port")]
        [StringifyIncluded]
        public int Port { get; internal set; }

        public override string ToString()
        {

            var attributes = this.AttributesToString();

            return "(" + attributes + ")";
        }
    }
}
