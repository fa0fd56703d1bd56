/*
 * After the shared mapping, a reply whose result text is UNLIMITED, in any letter case, counts as
 * unlimited traffic.
 */
using System.Net.Http;

using Backend.UserApi.Responses;

namespace Backend.UserApi.Mappers
{
  internal class RemainingTrafficResponseMapper : ResponseMapper<RemainingTrafficResponse>
  {
    protected override RemainingTrafficResponse FromResponse(string content, HttpResponseMessage message)
    {
      var response = base.FromResponse(content, message);
      response.IsUnlimited = response.Result == Model.Enums.ResponseResult.Unlimited;

      return response;
    }
  }
}
