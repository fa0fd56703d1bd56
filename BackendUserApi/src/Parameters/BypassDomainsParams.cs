/*
 * Holds what the bypass-domains call needs to fetch its remote file: a carrier, server name and
 * content hash, which ToString lists through StringifyIncluded. None of them has a ParamName, so
 * they build the file URI and not query keys.
 */
using System.Net.Http;
using Backend.UserApi.Attributes;
using Backend.UserApi.Extensions;
using Backend.UserApi.Mappers;
using Backend.UserApi.Misc;
using Backend.UserApi.Model.Nodes;

namespace Backend.UserApi.Parameters
{
    public class BypassDomainsParams
    {
        public BypassDomainsParams(Carrier carrier, string serverName, string hash) 
            => (Carrier, ServerName, Hash) 
            = (carrier, serverName, hash);

        [StringifyIncluded]
        public Carrier Carrier { get; }

        [StringifyIncluded]
        public string ServerName { get; }

        [StringifyIncluded]
        public string Hash { get; }
        internal static BypassDomainsResponseMapper ResponseMapper => new BypassDomainsResponseMapper();

        public override string ToString() => this.AttributesToString();
    }
}
