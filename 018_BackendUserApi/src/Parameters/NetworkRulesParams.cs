/*
 * Carries a carrier id, server address and hash for a network rules request, all fixed at
 * construction, and builds a new network rules response mapper each time the static ResponseMapper
 * is read.
 */
using Backend.UserApi.Attributes;
using Backend.UserApi.Extensions;

namespace Backend.UserApi.Parameters
{
    public class NetworkRulesParams
    {
        private readonly string _carrierId;
        private readonly string _serverAddress;
        private readonly string _hash;

        /// <summary>
        /// The server argument is stored as ServerAddress.
        /// </summary>
        public NetworkRulesParams(string carrierId, string server, string hash)
        {
            _carrierId = carrierId;
            _serverAddress = server;
            _hash = hash;
        }

        [StringifyIncluded]
        public string CarrierId => _carrierId;

        [StringifyIncluded]
        public string ServerAddress => _serverAddress;

        [StringifyIncluded]
        public string Hash => _hash;

        internal static Mappers.NetworkRulesResponseMapper ResponseMapper => new Mappers.NetworkRulesResponseMapper();

        public override string ToString() => this.AttributesToString();
    }
}
