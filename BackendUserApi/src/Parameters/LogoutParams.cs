using System;
using Backend.UserApi.Attributes;
using Backend.UserApi.Extensions;
using Backend.UserApi.Mappers;

namespace Backend.UserApi.Parameters
{
    /// <summary>
    /// Logout request parameters; only the access token is carried.
    /// </summary>
    public class LogoutParams
    {
        public LogoutParams(string accessToken)
        {
            AccessToken = accessToken;
        }
        
        [StringifyIncluded]
        [ParamName("access_token")]
        public string AccessToken { get; }
        
        /// <summary>
        /// A new mapper instance is returned on each access.
        /// </summary>
        internal static LogoutResponseMapper ResponseMapper => new LogoutResponseMapper();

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
