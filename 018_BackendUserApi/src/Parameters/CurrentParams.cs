/*
 * Wraps the single access token a current request needs, tagged as access_token, and hands out a
 * new current response mapper on every read of the static ResponseMapper property.
 */
using Backend.UserApi.Attributes;
using Backend.UserApi.Extensions;

namespace Backend.UserApi.Parameters
{
    public class CurrentParams
    {
        private readonly string _accessToken;

        public CurrentParams(string accessToken)
        {
            _accessToken = accessToken;
        }

        [ParamName("access_token")]
        [StringifyIncluded]
        public string AccessToken => _accessToken;

        internal static Mappers.CurrentResponseMapper ResponseMapper
        {
            get
            {
                return new Mappers.CurrentResponseMapper();
            }
        }

        public override string ToString() => this.AttributesToString();
    }
}
