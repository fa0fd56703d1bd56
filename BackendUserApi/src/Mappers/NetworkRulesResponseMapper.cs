/*
 * Once shared parsing succeeds, keeps the whole raw reply body as the rules text. A failed parse
 * leaves Rules as the base mapping set it.
 */
using System.Net.Http;

using Backend.UserApi.Responses;

namespace Backend.UserApi.Mappers
{
  internal class NetworkRulesResponseMapper : ResponseMapper<NetworkRulesResponse>
  {
    protected override NetworkRulesResponse FromResponse(string content, HttpResponseMessage message)
    {
      var response = base.FromResponse(content, message);
      if (!response.DeserializingSucceeded)
      {
        return response;
      }

      response.Rules = content;

      return response;
    }
  }
}
