/*
 * Maps credentials through the base mapper, then turns the Protocol string into a ProtocolType
 * with ProtocolType.Parse, which gives null when nothing matches.
 */
using System.Net.Http;
using Backend.UserApi.Misc;
using Backend.UserApi.Responses;

namespace Backend.UserApi.Mappers
{
    internal sealed class CredentialsResponseMapper : ResponseMapper<CredentialsResponse>
    {
        protected override CredentialsResponse FromResponse(string content, HttpResponseMessage message)
        {
            var response = base.FromResponse(content, message);

            response.ProtocolType = ProtocolType.Parse(response.Protocol);

            return response;
        }
    }
}
