/*
 * Holds the three strings for a purchase request: access token, purchase type and token. All are
 * fixed at construction, named for the request by ParamName and included in the ToString text
 * built from the attributes.
 */
using Backend.UserApi.Attributes;
using Backend.UserApi.Extensions;
using Backend.UserApi.Mappers;

namespace Backend.UserApi.Parameters
{
    public class PurchaseParams
    {
        #region Properties

        [StringifyIncluded]
        [ParamName("access_token")]
        public string AccessToken => _accessToken;

        [ParamName("type")]
        [StringifyIncluded]
        public string Type => _type;

        [StringifyIncluded]
        [ParamName("token")]
        public string Token => _token;

        /// <summary>
        /// Each read returns a fresh mapper instance.
        /// </summary>
        internal static PurchaseResponseMapper ResponseMapper => new PurchaseResponseMapper();

        #endregion

        private readonly string _accessToken = default;

        private readonly string _type = default;

        private readonly string _token = default;

        public PurchaseParams(string accessToken, string type, string token)
        {
            _accessToken = accessToken;
            _type = type;
            _token = token;
        }

        public override string ToString() => this.AttributesToString();
    }
}
