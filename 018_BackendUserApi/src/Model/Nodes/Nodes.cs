/*
 * Defines the VPN node hierarchy: an abstract base with a ToString built from AttributesToString,
 * and subclasses for the optimal location, a private group and a server country. Each subclass
 * decides which of its values stands for the node in ServerRepresentation: the group name, the
 * country code, or an empty string for the optimal location. The internal constructor lets only
 * this assembly derive from VpnNode.
 */
using System.Runtime.Serialization;
using Backend.UserApi.Attributes;
using Backend.UserApi.Extensions;

namespace Backend.UserApi.Model.Nodes
{
    /// <summary> Node of optimal location. </summary>
    public class OptimalLocationNode : VpnNode
    {
        public override bool IsAutomatic => false;

        /// <summary>
        /// Returns an empty string rather than null, since this node names no specific server.
        /// </summary>
        public override string ServerRepresentation => string.Empty;
    }

    /// <summary> Root node class. </summary>
    [DataContract]
    public abstract class VpnNode
    {
        internal VpnNode()
        { }

        /// <summary>
        /// IsAutomatic and ServerRepresentation are marked for ToString but carry no DataMember, so
        /// data-contract serialization skips them.
        /// </summary>
        [StringifyIncluded]
        public virtual bool IsAutomatic => false;

        [StringifyIncluded]
        public abstract string ServerRepresentation { get; }

        public override string ToString()
        {
            string data = this.AttributesToString();

            return $"[{data}]";
        }
    }

    /// <summary> Private group. </summary>
    [DataContract]
    public class VpnPrivateGroup : VpnNode
    {
        private string _name;

        public VpnPrivateGroup()
        { }

        public VpnPrivateGroup(string name)
        {
            Name = name;
        }

        [DataMember(Name = "name")]
            public string Name { get => _name; internal set => _name = value; }

        public override string ServerRepresentation => Name;
    }

    /// <summary> Server country node. </summary>
    [DataContract]
    public class VpnServerCountry : VpnNode
    {
        private string _region;
        private int _servers;

        /// <summary>
        /// This is the only constructor and it takes both values; unlike VpnPrivateGroup, there is
        /// no parameterless one.
        /// </summary>
        public VpnServerCountry(string countryCode, int servers)
        {
            CountryCode = countryCode;
            Servers = servers;
        }

        [DataMember(Name = "country")]
        public string CountryCode { get => _region; internal set => _region = value; }

        [StringifyIncluded]
        [DataMember(Name = "servers")]
        public int Servers { get => _servers; internal set => _servers = value; }

        public override string ServerRepresentation => CountryCode;
    }
}
