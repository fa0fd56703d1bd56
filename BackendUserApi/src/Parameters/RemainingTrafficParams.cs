using System;
using Backend.UserApi.Attributes;
using Backend.UserApi.Extensions;
using Backend.UserApi.Model;
using Backend.UserApi.Mappers;

namespace Backend.UserApi.Parameters
{
    /// <summary>
    /// Parameters for the remaining traffic query; only the access token is carried.
    /// </summary>
    public class RemainingTrafficParams
    {
        public RemainingTrafficParams(string accessToken)
        {
            AccessToken = accessToken;
        }

        [StringifyIncluded]
        [ParamName("access_token")]
        public string AccessToken { get; }

        /// <summary>
        /// A new mapper instance is returned on each access.
        /// </summary>
        internal static RemainingTrafficResponseMapper ResponseMapper => new RemainingTrafficResponseMapper();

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
