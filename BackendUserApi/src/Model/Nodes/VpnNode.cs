/*
 * The abstract base for VPN node kinds. Subclasses supply ServerRepresentation, and ToString wraps
 * the AttributesToString output in parentheses.
 */
using Backend.UserApi.Attributes;
using Backend.UserApi.Extensions;
using System.Runtime.Serialization;

namespace Backend.UserApi.Model.Nodes
{
    [DataContract]
    public abstract class VpnNode
    {
        [StringifyIncluded]
        public Carrier Carrier { internal set; get; }

        [StringifyIncluded]
        public abstract string ServerRepresentation { get; }

        /// <summary>
        /// This is false unless a subclass overrides it.
        /// </summary>
        [StringifyIncluded]
        public virtual bool IsAutomatic => false;

        /// <summary>
        /// The constructors are internal, so only this assembly can derive new node kinds.
        /// </summary>
        internal VpnNode()
        {
        }

        internal VpnNode(Carrier carrier)
        {
            Carrier = carrier;
        }

        public override string ToString()
            => $"({this.AttributesToString()})";
    }
}
