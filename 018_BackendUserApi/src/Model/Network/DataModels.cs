/*
 * Declares the data contracts that carry network rules, VPN custom-location nodes, provided server
 * and proxy settings, and remote configuration to and from JSON. Members marked DataMember are
 * read and written under the key given in Name, so renaming a C# property leaves the wire format
 * alone, while editing a Name changes it. Most setters are internal, so code outside this assembly
 * reads these objects but cannot change them. Several types build their ToString from
 * AttributesToString and wrap the result in square brackets. The RemoteConfig types nest into a
 * single torrent routing tree.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Backend.UserApi.Attributes;
using Backend.UserApi.Extensions;

namespace Backend.UserApi.Model.Network
{
    /// <summary> Default network rule: true if all networks are blocked, false if all networks are allowed. </summary>
    public sealed class DefaultNetworkRule : NetworkRuleBase
    {
        /// <summary>
        /// Fixed at construction and exposed read-only through Enabled.
        /// </summary>
        private readonly bool _enabled;

        public DefaultNetworkRule(bool enabled)
            => _enabled = enabled;

        /// <summary>
        /// Always reports All, so this rule covers every network type and only Enabled varies
        /// between instances.
        /// </summary>
        public override NetworkType NetworkType => NetworkType.All;
        public override bool Enabled => _enabled;
    }
}

namespace Backend.UserApi.Model.Nodes
{
    /// <summary> Custom location node for VPN. </summary>
    [DataContract]
    public class VpnCustomLocation : VpnNode
    {
        private string _location;
        private string _proxyLocation;
        private bool _proxyOptimal;

        public VpnCustomLocation()
        { }

        /// <summary>
        /// Assigns through the property setters, so it fills the same fields that the location,
        /// proxy_location and proxy_optimal keys fill when read.
        /// </summary>
        public VpnCustomLocation(string location, string proxyLocation, bool proxyOptimal)
        {
            Location = location;
            ProxyLocation = proxyLocation;
            ProxyOptimal = proxyOptimal;
        }

        [DataMember(Name = "location")]
        public string Location { get => _location; internal set => _location = value; }
        [DataMember(Name = "proxy_location")]
        public string ProxyLocation { get => _proxyLocation; set => _proxyLocation = value; }
        [DataMember(Name = "proxy_optimal")]
        public bool ProxyOptimal { get => _proxyOptimal; set => _proxyOptimal = value; }

        /// <summary>
        /// Only Location identifies this node; the proxy settings do not affect the value.
        /// </summary>
        public override string ServerRepresentation => Location;
    }
}

namespace Backend.UserApi.Model.Provide
{
    /// <summary> Labels container. </summary>
    [DataContract]
    public class Labels
    {
        private string _city;
        private string _country;
        private string _state;

        /// <summary>
        /// City, country and state are all marked StringifyIncluded and read from the server_ keys;
        /// their internal setters keep changes inside this assembly.
        /// </summary>
        [StringifyIncluded]
        [DataMember(Name = "server_city")]
        public string City { get => _city; internal set => _city = value; }

        [StringifyIncluded]
        [DataMember(Name = "server_country")]
        public string Country { get => _country; internal set => _country = value; }

        [StringifyIncluded]
        [DataMember(Name = "server_state")]
        public string State { get => _state; internal set => _state = value; }
    }

    /// <summary> Provided config entity. </summary>
    [DataContract]
    public class ProvideConfig
    {
        private string _version;
        private string _data;

        /// <summary>
        /// Both values are plain strings with public setters; nothing here checks or parses the
        /// version or the data.
        /// </summary>
        [DataMember(Name = "version")]
        public string Version { get => _version; set => _version = value; }
        [DataMember(Name = "data")]
        public string Data { get => _data; set => _data = value; }
    }

    /// <summary> Provided server config. </summary>
    [DataContract]
    public class ProvidedServer
    {
        private string _address;
        private string _ipv4;
        private string _ipv6;
        private string _country;
        private string _name;
        private int _port;
        private Labels _labels;

        public ProvidedServer()
        { }

        /// <summary>
        /// Leaves IPv4, IPv6 and Labels null; use the six-argument overload to set the address
        /// families.
        /// </summary>
        public ProvidedServer(string address, string country, string name, int port)
        {
            Address = address;
            Country = country;
            Name = name;
            Port = port;
        }

        /// <summary>
        /// Assigns the same four values as the shorter overload and then the two IP strings; Labels
        /// is still left null here.
        /// </summary>
        public ProvidedServer(string address, string ipv4, string ipv6, string country, string name, int port)
        {
            Address = address;
            Country = country;
            Name = name;
            Port = port;

            IPv4 = ipv4;
            IPv6 = ipv6;
        }

        [StringifyIncluded]
        [DataMember(Name = "address")]
        public string Address { get => _address; internal set => _address = value; }

        [StringifyIncluded]
        [DataMember(Name = "ipv4")]
        public string IPv4 { get => _ipv4; internal set => _ipv4 = value; }

        [StringifyIncluded]
        [DataMember(Name = "ipv6")]
        public string IPv6 { get => _ipv6; internal set => _ipv6 = value; }

        [StringifyIncluded]
        [DataMember(Name = "country")]
        public string Country { get => _country; internal set => _country = value; }

        [StringifyIncluded]
        [DataMember(Name = "name")]
        public string Name { get => _name; internal set => _name = value; }

        /// <summary>
        /// Port is an int here, while ProxyServer keeps its port as a string.
        /// </summary>
        [StringifyIncluded]
        [DataMember(Name = "port")]
        public int Port { get => _port; internal set => _port = value; }

        [StringifyIncluded]
        [DataMember(Name = "labels")]
        public Labels Labels { get => _labels; internal set => _labels = value; }

        /// <summary>
        /// Wraps whatever AttributesToString builds for this object in square brackets; ProxyServer
        /// and ProxyServerHeaders use the same pattern.
        /// </summary>
        public override string ToString()
        {
            string serverData = this.AttributesToString();

            return $"[{serverData}]";
        }
    }

    /// <summary> Provided proxy server config. </summary>
    [DataContract]
    public class ProxyServer
    {
        private string _ipv4;
        private string _ipv6;
        private string _port;
        private string _sni;
        private ProxyServerHeaders _headers;

        public ProxyServer()
        { }

        /// <summary>
        /// The parameters address4 and address6 map to Ipv4 and Ipv6, which are written under the
        /// short keys ip4 and ip6.
        /// </summary>
        public ProxyServer(string address4, string address6, string sni, string port, ProxyServerHeaders headers)
        {
            Ipv4 = address4;
            Ipv6 = address6;
            Sni = sni;
            Port = port;
            Headers = headers;
        }

        [StringifyIncluded]
        [DataMember(Name = "ip4")]
        public string Ipv4 { get => _ipv4; internal set => _ipv4 = value; }

        [StringifyIncluded]
        [DataMember(Name = "ip6")]
        public string Ipv6 { get => _ipv6; internal set => _ipv6 = value; }

        [DataMember(Name = "port")]
        [StringifyIncluded]
        public string Port { get => _port; internal set => _port = value; }

        [StringifyIncluded]
        [DataMember(Name = "sni")]
        public string Sni { get => _sni; internal set => _sni = value; }

        /// <summary>
        /// The nested headers object is serialized as its own JSON object under the headers key.
        /// </summary>
        [DataMember(Name = "headers")]
        [StringifyIncluded]
        public ProxyServerHeaders Headers { get => _headers; internal set => _headers = value; }

        public override string ToString()
        {
            string serverData = this.AttributesToString();

            return $"[{serverData}]";
        }
    }

    /// <summary> Proxy headers container. </summary>
    [DataContract]
    public class ProxyServerHeaders
    {
        private string _proxyAuthorization;
        private string _type;
        private string _protocol;

        public ProxyServerHeaders()
        { }

        public ProxyServerHeaders(string proxyAuthorization, string type, string protocol)
        {
            ProxyAuthorization = proxyAuthorization;
            Type = type;
            Protocol = protocol;
        }

        /// <summary>
        /// The keys use HTTP-header spellings with hyphens, which C# identifiers cannot contain, so
        /// the Name setting carries them; unlike Type and Protocol, this member has no
        /// StringifyIncluded marker.
        /// </summary>
        [DataMember(Name = "Proxy-Authorization")]
        public string ProxyAuthorization { get => _proxyAuthorization; internal set => _proxyAuthorization = value; }

        [StringifyIncluded]
        [DataMember(Name = "X-Type")]
        public string Type { get => _type; internal set => _type = value; }

        [DataMember(Name = "X-Protocol")]
        [StringifyIncluded]
        public string Protocol { get => _protocol; internal set => _protocol = value; }

        public override string ToString()
        {
            string serverData = this.AttributesToString();

            return $"[{serverData}]";
        }
    }
}

namespace Backend.UserApi.Model.RemoteConfig
{
    /// <summary> Object that will be serialized into json string. </summary>
    [DataContract]
    internal sealed class Files
    {
        /// <summary> Test hash. </summary>
        [DataMember(Name = "test")]
        internal string Test { get; set; }

        /// <summary> Hash of the client network list. </summary>
        [DataMember(Name = "cnl")]
        internal string ClientNetworkListHash { get; set; }


        /// <summary>
        /// Hash of the bypass list, written under the key bpl.
        /// </summary>
        [DataMember(Name = "bpl")]
        internal string ByPassListHash { get; set; }
    }

    /// <summary> Object that will be serialized into json string. </summary>
    [DataContract]
    internal sealed class Route
    {
        /// <summary>
        /// Root of the routing tree: with one section and one server it serializes as
        /// {"torrent":{"sections":[{"servers":[{"ips":[...]}]}]}}.
        /// </summary>
        [DataMember(Name = "torrent")]
        internal Torrent Torrent { get; set; }
    }

    /// <summary> Object that will be serialized into json string. </summary>
    [DataContract]
    internal sealed class Section
    {
        /// <summary>
        /// Holds Server items despite the property name Sections; the wire format uses the JSON key
        /// servers.
        /// </summary>
        [DataMember(Name = "servers")]
        internal List<Server> Sections { get; set; }
    }

    /// <summary> Object that will be serialized into json string. </summary>
    [DataContract]
    internal sealed class Server
    {
        /// <summary>
        /// Each entry is one IP string, and the list is not validated here.
        /// </summary>
        [DataMember(Name = "ips")]
        internal List<string> Ips { get; set; }
    }

    /// <summary> Object that will be serialized into json string. </summary>
    [DataContract]
    internal sealed class Torrent
    {
        [DataMember(Name = "sections")]
        internal List<Section> Sections { get; set; }
    }
}
