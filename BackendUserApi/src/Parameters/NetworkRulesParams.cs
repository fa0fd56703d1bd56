using System;
using Backend.UserApi.Attributes;
using Backend.UserApi.Extensions;
using Backend.UserApi.Misc;
using Backend.UserApi.Mappers;
using Backend.UserApi.Model.Nodes;

namespace Backend.UserApi.Parameters
{
    /// <summary>
    /// Network rules request parameters. None of the properties has a ParamName; they are carried
    /// for the caller to use directly.
    /// </summary>
    public class NetworkRulesParams
    {
        public NetworkRulesParams(Carrier carrier, string server, string hash)
        {
            Carrier = carrier;
            // The constructor argument is named server but is stored as ServerAddress.
            ServerAddress = server;
            Hash = hash;
        }
        
        [StringifyIncluded]
        public Carrier Carrier { get; }
        [StringifyIncluded]
        public string ServerAddress { get; }
        [StringifyIncluded]
        public string Hash { get; }

        /// <summary>
        /// A new mapper instance is returned on each access.
        /// </summary>
        internal static NetworkRulesResponseMapper ResponseMapper => new NetworkRulesResponseMapper();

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
