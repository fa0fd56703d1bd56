/*
 * A VPN node for a named private group. The group name serves as its server representation.
 */
using System.Runtime.Serialization;

namespace Backend.UserApi.Model.Nodes
{
    [DataContract]
    public class VpnPrivateGroup : VpnNode
    {
        [DataMember(Name = "name")]
        public string Name { internal set; get; }

        public override string ServerRepresentation => Name;

        public VpnPrivateGroup()
        {
        }

        /// <summary>
        /// Passes the carrier to the base constructor, then stores the name.
        /// </summary>
        public VpnPrivateGroup(Carrier carrier, string name) : base(carrier)
        {
            Name = name;
        }
    }
}
