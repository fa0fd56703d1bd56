using Backend.UserApi.Model.Locations;
using Backend.UserApi.Model.Nodes;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Backend.UserApi.Responses
{
    /// <summary>
    /// Response for the locations endpoint.
    /// </summary>
    [DataContract]
    public class LocationsResponse : BaseBackendResponse
    {
        /// <summary>
        /// Gets list of locations.
        /// </summary>
        [DataMember(Name="locations")]
        public IList<Location> Locations { get; internal set; }

        /// <summary>
        /// Gets list of dns servers.
        /// </summary>
        [DataMember(Name="dns_servers")]
        public IList<DnsServer> DnsServers { get; internal set; }

        /// <summary>
        /// Gets a list of custom profiles.
        /// </summary>
        [DataMember(Name="profiles")]
        public IList<CustomProfile> Profiles { get; internal set; }

        /// <summary>
        /// Gets a list of VpnCusomLocations which are actually hand picked servers that are allowed to connect
        /// only when the user select a more specific custom profile. 
        /// </summary>
        [DataMember(Name="vpn_custom_locations")]
        public IList<VpnCustomLocation> VpnCustomLocations { get; internal set; }

        /// <summary>
        /// Default Constructor
        /// </summary>
        public LocationsResponse()
        {
            // Every list starts empty so a missing field in the payload still yields an empty
            // list, not null. This only holds when the constructor runs.
            Locations = new List<Location>();
            VpnCustomLocations = new List<VpnCustomLocation>();
            Profiles = new List<CustomProfile>();
            DnsServers = new List<DnsServer>();
        }
    }
}
