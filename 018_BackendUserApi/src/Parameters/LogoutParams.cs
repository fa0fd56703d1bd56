/*
 * Holds the access token for a logout request, exposed read-only under the access_token parameter
 * name, and hands out a new logout response mapper from a static property on every read.
 */
using Backend.UserApi.Attributes;
using Backend.UserApi.Extensions;

namespace Backend.UserApi.Parameters
{
    public class LogoutParams
    {
        private readonly string _accessToken;

        public LogoutParams(string accessToken)
        {
            _accessToken = accessToken;
        }

        [ParamName("access_token")]
        [StringifyIncluded]
        public string AccessToken => _accessToken;

        internal static Mappers.LogoutResponseMapper ResponseMapper
        {
            get
            {
                return new Mappers.LogoutResponseMapper();
            }
        }

        public override string ToString() => this.AttributesToString();
    }
}
