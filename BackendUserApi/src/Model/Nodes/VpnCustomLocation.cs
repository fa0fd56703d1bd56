/*
 * A VPN node for a custom location with optional proxy settings. Its server representation is the
 * location string itself.
 */
using System.Runtime.Serialization;
using Backend.UserApi.Attributes;

namespace Backend.UserApi.Model.Nodes
{
    [DataContract]
    public class VpnCustomLocation : VpnNode
    {
        /// <summary>
        /// Carrier is set through its internal setter rather than the base constructor.
        /// </summary>
        public VpnCustomLocation(Carrier carrier, string location, string proxyLocation, bool proxyOptimal)
        {
            Carrier = carrier;
            Location = location;
            ProxyLocation = proxyLocation;
            ProxyOptimal = proxyOptimal;
        }

        public VpnCustomLocation()
        {
        }

        [DataMember(Name = "location")]
        public string Location { internal set; get; }

        /// <summary>
        /// Unlike Location, the proxy fields have public setters, so callers can change them after
        /// construction.
        /// </summary>
        [DataMember(Name = "proxy_location")]
        public string ProxyLocation { set; get; }

        [DataMember(Name = "proxy_optimal")]
        public bool ProxyOptimal { set; get; }

        public override string ServerRepresentation => Location;
    }
}
