/*
 * When deserializing succeeds, keeps the whole raw body as the Rules string instead of a parsed
 * form.
 */
using System.Net.Http;
using Backend.UserApi.Responses;

namespace Backend.UserApi.Mappers
{
    internal sealed class NetworkRulesResponseMapper : ResponseMapper<NetworkRulesResponse>
    {
        protected override NetworkRulesResponse FromResponse(string content, HttpResponseMessage message)
        {
            var response = base.FromResponse(content, message);

            if (!response.DeserializingSucceeded)
            {
                return response;
            }

            // The unparsed content is stored as received, so callers see exactly what the server
            // sent.
            response.Rules = content;

            return response;
        }
    }
}
