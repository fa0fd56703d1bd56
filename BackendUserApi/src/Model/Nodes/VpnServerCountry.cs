/*
 * A VPN node for one country, identified by its country code and carrying a server count.
 */
using System.Runtime.Serialization;
using Backend.UserApi.Attributes;

namespace Backend.UserApi.Model.Nodes
{
    [DataContract]
    public class VpnServerCountry : VpnNode
    {
        public VpnServerCountry(Carrier carrier, string countryCode, int servers)
        {
            Carrier = carrier;
            CountryCode = countryCode;
            Servers = servers;
        }

        [DataMember(Name = "country")]
        public string CountryCode { internal set; get; }

        /// <summary>
        /// Servers carries the StringifyIncluded marker, so ToString output can show it along with
        /// the base members.
        /// </summary>
        [StringifyIncluded]
        [DataMember(Name = "servers")]
        public int Servers { internal set; get; }
       
        public override string ServerRepresentation => CountryCode;
    }
}
