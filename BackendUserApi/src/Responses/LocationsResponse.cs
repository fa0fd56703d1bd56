/*
 * Lists locations, DNS servers, custom profiles and custom VPN locations returned by the backend.
 */
namespace Backend.UserApi.Responses;

using System.Collections.Generic;
using System.Runtime.Serialization;
using Model.Locations;
using Model.Nodes;

[DataContract]
public class LocationsResponse : BaseBackendResponse
{
    /// <summary>
    /// Gives each list an empty instance, so a response created on the error path by new T()
    /// exposes empty lists rather than null.
    /// </summary>
    public LocationsResponse() : base()
    {
        Locations = new List<Location>();
        VpnCustomLocations = new List<VpnCustomLocation>();
        Profiles = new List<CustomProfile>();
        DnsServers = new List<DnsServer>();
    }
    [DataMember(Name = "locations")]
    public IList<Location> Locations { get; internal set; }
    [DataMember(Name = "dns_servers")]
    public IList<DnsServer> DnsServers { get; internal set; }
    [DataMember(Name = "profiles")]
    public IList<CustomProfile> Profiles { get; internal set; }
    [DataMember(Name = "vpn_custom_locations")]
    public IList<VpnCustomLocation> VpnCustomLocations { get; internal set; }
}
