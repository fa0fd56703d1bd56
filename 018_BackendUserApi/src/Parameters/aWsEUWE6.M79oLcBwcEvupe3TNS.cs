/*
 * Carries a carrier id, server name and hash for a bypass domains request, all read-only after
 * construction. None of the properties has a ParamName attribute, only StringifyIncluded.
 */
using Backend.UserApi.Attributes;
using Backend.UserApi.Extensions;

namespace Backend.UserApi.Parameters
{
    public class BypassDomainsParams
    {
        private readonly string _carrierId;
        private readonly string _serverName;
        private readonly string _hash;

        public BypassDomainsParams(string carrierId, string serverName, string hash)
        {
            _carrierId = carrierId;
            _serverName = serverName;
            _hash = hash;
        }

        [StringifyIncluded]
        public string CarrierId => _carrierId;

        [StringifyIncluded]
        public string ServerName => _serverName;

        [StringifyIncluded]
        public string Hash => _hash;

        /// <summary>
        /// Static, and it builds a new mapper on every read, so callers share no mapper state.
        /// </summary>
        internal static Mappers.BypassDomainsResponseMapper ResponseMapper => new Mappers.BypassDomainsResponseMapper();

        public override string ToString() => this.AttributesToString();
    }
}
