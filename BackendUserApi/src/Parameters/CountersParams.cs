/*
 * Holds the access token and user name for the counters call. ParamName sets their query keys to
 * access_token and username, and ResponseMapper returns a new mapper on each access.
 */
using Backend.UserApi.Attributes;
using Backend.UserApi.Extensions;
using Backend.UserApi.Mappers;

namespace Backend.UserApi.Parameters
{
    public class CountersParams
    {
        public CountersParams(string accessToken, string userName) => (AccessToken, UserName) = (accessToken, userName);

        [StringifyIncluded][ParamName("access_token")]
        public string AccessToken { get; }

        [StringifyIncluded][ParamName("username")]
        public string UserName { get; }

        internal static CountersResponseMapper ResponseMapper => new CountersResponseMapper();

        public override string ToString() => this.AttributesToString();
    }
}
