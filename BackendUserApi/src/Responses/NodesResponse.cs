/*
 * Node list reply: countries, private groups and DNS servers are read from named keys. VpnNodes
 * has no data-member mark, so the payload does not fill it.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Backend.UserApi.Model.Locations;
using Backend.UserApi.Model.Nodes;

namespace Backend.UserApi.Responses;

[DataContract]
public class NodesResponse : BaseBackendResponse
{
    [DataMember(Name = "countries")]
    public IList<VpnServerCountry> VpnCountries { get;  internal set; }

    [DataMember(Name = "private_groups")]
    public IList<VpnPrivateGroup> VpnPrivateGroups { get; internal set; }

    [DataMember(Name = "dns_servers")]
    public IList<DnsServer> DnsServers { get; internal set; }

    public IList<VpnNode> VpnNodes { get; internal set; }

    /// <summary>
    /// Runs before any member is read, so a key missing from the payload leaves an empty list
    /// rather than null, and RawResult starts as "OK".
    /// </summary>
    [OnDeserializing]
    internal void Initialize(StreamingContext ctx)
    {
        RawResult = "OK";
        VpnCountries = new List<VpnServerCountry>();
        VpnPrivateGroups = new List<VpnPrivateGroup>();
        DnsServers = new List<DnsServer>();
        VpnNodes = new List<VpnNode>();
    }
}
