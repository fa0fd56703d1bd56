/*
 * Holds the node lists of a response. Initialize runs before members are read from the payload and
 * gives each list an empty instance. Keys that are absent from the payload therefore leave empty
 * lists instead of null.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Backend.UserApi.Model.Locations;
using Backend.UserApi.Model.Nodes;
using Newtonsoft.Json;

namespace Backend.UserApi.Responses {
    [DataContract]
    public class NodesResponse : BaseBackendResponse {
        IList<VpnServerCountry> vpnCountries;
        IList<VpnPrivateGroup> vpnPrivateGroups;
        IList<DnsServer> dnsServers;
        IList<VpnNode> vpnNodes;

        [DataMember(Name = "countries")]
        public IList<VpnServerCountry> VpnCountries {
            get => vpnCountries;
            internal set => vpnCountries = value;
        }

        [DataMember(Name = "private_groups")]
        public IList<VpnPrivateGroup> VpnPrivateGroups {
            get => vpnPrivateGroups;
            internal set => vpnPrivateGroups = value;
        }

        [DataMember(Name = "dns_servers")]
        public IList<DnsServer> DnsServers {
            get => dnsServers;
            internal set => dnsServers = value;
        }

        /// <summary>
        /// Has no DataMember, so deserialization leaves it as the empty list from Initialize; only
        /// code in this assembly fills it.
        /// </summary>
        public IList<VpnNode> VpnNodes {
            get => vpnNodes;
            internal set => vpnNodes = value;
        }

        [OnDeserializing]
        internal void Initialize(StreamingContext ctx) {
            // Resets the base RawResult before the payload members are applied.
            RawResult = "";
            VpnCountries = new List<VpnServerCountry>();
            VpnPrivateGroups = new List<VpnPrivateGroup>();
            DnsServers = new List<DnsServer>();
            VpnNodes = new List<VpnNode>();
        }

        public NodesResponse() {
        }
    }
}
