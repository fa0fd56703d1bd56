/*
 * Holds the access token and carrier id for a remote configuration request. Both are set once by
 * the constructor, named by ParamName and included in the attribute-built ToString text.
 */
using Backend.UserApi.Attributes;
using Backend.UserApi.Extensions;
using Backend.UserApi.Mappers;

namespace Backend.UserApi.Parameters
{
    public class RemoteConfigParams
    {
        #region Properties

        [StringifyIncluded]
        [ParamName("access_token")]
        public string AccessToken => _accessToken;

        [StringifyIncluded]
        [ParamName("carrier_id")]
        public string CarrierId => _carrierId;

        /// <summary>
        /// A new mapper is built on each access, so callers never share one mapper object.
        /// </summary>
        internal static RemoteConfigResponseMapper ResponseMapper => new RemoteConfigResponseMapper();

        #endregion

        private readonly string _accessToken = default;

        private readonly string _carrierId = default;

        public RemoteConfigParams(string accessToken, string carrierId)
        {
            _accessToken = accessToken;
            _carrierId = carrierId;
        }

        public override string ToString() => this.AttributesToString();
    }
}
