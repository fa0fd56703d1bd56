/*
 * Wraps the access token sent as access_token for the current-user call; ToString lists it, and
 * ResponseMapper makes a new mapper per access.
 */
using Backend.UserApi.Attributes;
using Backend.UserApi.Extensions;
using Backend.UserApi.Mappers;

namespace Backend.UserApi.Parameters
{
    public class CurrentParams
    {
        public CurrentParams(string accessToken) => AccessToken = accessToken;

        [StringifyIncluded][ParamName("access_token")]
        public string AccessToken { get; }

        internal static CurrentResponseMapper ResponseMapper => new CurrentResponseMapper();

        public override string ToString() => this.AttributesToString();
    }
}
