/*
 * Maps a remaining-traffic reply and sets IsUnlimited only when the parsed Result is Unlimited.
 */
using Backend.UserApi.Model.Enums;
using Backend.UserApi.Responses;
using System.Net.Http;

namespace Backend.UserApi.Mappers
{
    internal sealed class RemainingTrafficResponseMapper : ResponseMapper<RemainingTrafficResponse>
    {
        protected override RemainingTrafficResponse FromResponse(string content, HttpResponseMessage message)
        {
            RemainingTrafficResponse response = base.FromResponse(content, message);
            response.IsUnlimited = response.Result == ResponseResult.Unlimited;

            return response;
        }
    }
}
