using System;
using Backend.UserApi.Attributes;
using Backend.UserApi.Extensions;
using Backend.UserApi.Misc;
using Backend.UserApi.Mappers;
using Backend.UserApi.Model.Nodes;

namespace Backend.UserApi.Parameters
{
    /// <summary>
    /// Request parameters for the location list. The carrier is passed to the response mapper
    /// rather than sent as a named parameter.
    /// </summary>
    public class LocationsParams
    {
        public LocationsParams(Carrier carrier, ProtocolType protocolType)
        {
            Carrier = carrier;
            ProtocolType = protocolType;
            // IPv6 is off unless the three-argument constructor is used.
            IPv6 = false; // default value
        }

        public LocationsParams(Carrier carrier, ProtocolType protocolType, bool ipv6)
        {
            Carrier = carrier;
            ProtocolType = protocolType;
            IPv6 = ipv6;
        }

        /// <summary>
        /// Carrier has no ParamName, so it is not sent as a named request field.
        /// </summary>
        [StringifyIncluded]
        public Carrier Carrier { get; }

        [StringifyIncluded]
        [ParamName("type")]
        public ProtocolType ProtocolType { get; }
        
        [StringifyIncluded]
        [ParamName("ipv6")]
        public bool IPv6 { get; }

        /// <summary>
        /// Instance property, unlike most other params, because the mapper needs this instance's
        /// Carrier.
        /// </summary>
        internal LocationsResponseMapper ResponseMapper => new LocationsResponseMapper(Carrier);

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
