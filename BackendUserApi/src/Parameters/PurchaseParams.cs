using Backend.UserApi.Attributes;
using Backend.UserApi.Extensions;
using Backend.UserApi.Mappers;

namespace Backend.UserApi.Parameters
{
    /// <summary>
    /// Purchase request parameters. Type and Token are opaque strings passed through as "type" and
    /// "token".
    /// </summary>
    public class PurchaseParams
    {
        public PurchaseParams(string accessToken, string type, string token)
        {
            AccessToken = accessToken;
            Type = type;
            Token = token;
        }

        [StringifyIncluded]
        [ParamName("access_token")]
        public string AccessToken { get; }
        
        [StringifyIncluded]
        [ParamName("type")]
        public string Type { get; }
        
        [StringifyIncluded]
        [ParamName("token")]
        public string Token { get; }
        
        /// <summary>
        /// A new mapper instance is returned on each access.
        /// </summary>
        internal static PurchaseResponseMapper ResponseMapper => new PurchaseResponseMapper();

        /// <summary>
        /// Returns string which represents this instance. Prints all public fields decorated with <see cref="ParamName"/> attribute with theirs name and value.
        /// </summary>
        /// <returns>String which represents this instance.</returns>
        public override string ToString()
        {
            return this.AttributesToString();
        }
    }
}
