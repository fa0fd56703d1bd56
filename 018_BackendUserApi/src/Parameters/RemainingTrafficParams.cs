/*
 * Wraps the single access token used to query remaining traffic. It is named access_token for the
 * request and shown by ToString, while the mapper property creates a new instance on every read.
 */
using Backend.UserApi.Attributes;
using Backend.UserApi.Extensions;
using Backend.UserApi.Mappers;

namespace Backend.UserApi.Parameters
{
    public class RemainingTrafficParams
    {
        #region Properties

        [ParamName("access_token")]
        [StringifyIncluded]
        public string AccessToken => _accessToken;

        internal static RemainingTrafficResponseMapper ResponseMapper => new RemainingTrafficResponseMapper();

        #endregion

        private readonly string _accessToken = default;

        public RemainingTrafficParams(string accessToken) => _accessToken = accessToken;

        public override string ToString() => this.AttributesToString();
    }
}
