using System;
using Backend.UserApi.Attributes;
using Backend.UserApi.Extensions;
using Backend.UserApi.Misc;
using Backend.UserApi.Mappers;
using Backend.UserApi.Model.Nodes;

namespace Backend.UserApi.Parameters
{
    /// <summary>
    /// Request parameters for the node list. The response mapper is built once in the constructor
    /// and bound to the given carrier.
    /// </summary>
    public class NodesParams
    {
        public NodesParams(Carrier carrier, ProtocolType protocolType)
        {
            Carrier = carrier;
            ProtocolType = protocolType;
            // Built here so one mapper lives as long as this instance.
            ResponseMapper = new NodesResponseMapper(carrier);
        }

        [StringifyIncluded]
        public Carrier Carrier { get; }

        [StringifyIncluded]
        [ParamName("type")]
        public ProtocolType ProtocolType { get; }
        
        /// <summary>
        /// No constructor sets IPv6, so it is always false.
        /// </summary>
        [StringifyIncluded]
        [ParamName("ipv6")]
        public bool IPv6 { get; }

        internal NodesResponseMapper ResponseMapper { get; }

        /// <summary>
        /// Returns string which represents this instance. Prints all public fields decorated with <see cref="ParamName"/> attribute with theirs name and value.
        /// </summary>
        /// <returns>String which represents this instance.</returns>
        public override string ToString()
        {
            return this.AttributesToString();
        }
    }
}
