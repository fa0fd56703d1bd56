/*
 * After the shared mapping, converts the response's protocol string into its typed value with
 * ProtocolType.Parse. This happens even when parsing or the request failed.
 */
using System.Net.Http;

using Backend.UserApi.Misc;
using Backend.UserApi.Responses;

namespace Backend.UserApi.Mappers
{
  internal class CredentialsResponseMapper : ResponseMapper<CredentialsResponse>
  {
    protected override CredentialsResponse FromResponse(string content, HttpResponseMessage message)
    {
      var response = base.FromResponse(content, message);
      response.ProtocolType = ProtocolType.Parse(response.Protocol);

      return response;
    }
  }
}
