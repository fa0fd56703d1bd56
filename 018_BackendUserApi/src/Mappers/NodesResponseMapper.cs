/*
 * Merges country nodes and then private group nodes into the single VpnNodes list.
 */
using System.Net.Http;
using Backend.UserApi.Responses;

namespace Backend.UserApi.Mappers
{
    internal sealed class NodesResponseMapper : ResponseMapper<NodesResponse>
    {
        protected override NodesResponse FromResponse(string content, HttpResponseMessage message)
        {
            // The loops run without a DeserializingSucceeded check, and append in order: every
            // country first, then every private group.
            var response = base.FromResponse(content, message);
            foreach (var countryServer in response.VpnCountries)
            {
                response.VpnNodes.Add(countryServer);
            }

            foreach (var privateServer in response.VpnPrivateGroups)
            {
                response.VpnNodes.Add(privateServer);
            }

            return response;
        }
    }
}
