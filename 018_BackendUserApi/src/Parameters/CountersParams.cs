/*
 * Holds an access token and a user name fixed at construction, exposes them as read-only
 * properties tagged with parameter names, and supplies a counters response mapper. ToString output
 * is built from this instance by the AttributesToString extension.
 */
using Backend.UserApi.Attributes;
using Backend.UserApi.Extensions;

namespace Backend.UserApi.Parameters
{
    public class CountersParams
    {
        private readonly string _accessToken;
        private readonly string _userName;

        public CountersParams(string accessToken, string userName)
        {
            _accessToken = accessToken;
            _userName = userName;
        }

        [ParamName("access_token")]
        [StringifyIncluded]
        public string AccessToken => _accessToken;

        [StringifyIncluded]
        [ParamName("username")]
        public string UserName => _userName;

        /// <summary>
        /// Static, and it builds a new mapper on every read, so calls share no mapper state.
        /// </summary>
        internal static Mappers.CountersResponseMapper ResponseMapper
        {
            get
            {
                return new Mappers.CountersResponseMapper();
            }
        }

        public override string ToString() => this.AttributesToString();
    }
}
