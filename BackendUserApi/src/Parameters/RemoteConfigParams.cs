using System;
using Backend.UserApi.Attributes;
using Backend.UserApi.Extensions;
using Backend.UserApi.Mappers;

namespace Backend.UserApi.Parameters
{
    /// <summary>
    /// Remote configuration request parameters.
    /// </summary>
    public class RemoteConfigParams
    {
        public RemoteConfigParams(string accessToken, string deviceId, string carrierId)
        {
            AccessToken = accessToken;
            DeviceId = deviceId;
            CarrierId = carrierId;
        }
        
        [StringifyIncluded]
        [ParamName("access_token")]
        public string AccessToken { get; }
        
        /// <summary>
        /// DeviceId has no ParamName, unlike the token and carrier id.
        /// </summary>
        [StringifyIncluded]
        public string DeviceId { get; }
        [StringifyIncluded]
        [ParamName("carrier_id")]
        public string CarrierId { get; }

        /// <summary>
        /// A new mapper instance is returned on each access.
        /// </summary>
        internal static RemoteConfigResponseMapper ResponseMapper => new RemoteConfigResponseMapper();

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
