using System;
using Backend.UserApi.Extensions;
using Backend.UserApi.Attributes;
using Backend.UserApi.Mappers;
using Backend.UserApi.Misc;

namespace Backend.UserApi.Parameters
{
    /// <summary>
    /// Login request parameters. Values set through the constructors are read-only; the device and
    /// locale details below are optional setters.
    /// </summary>
    public class LoginParams
    {
        public LoginParams(string carrierId, string deviceId)
        {
            CarrierId = carrierId;
            DeviceId = deviceId;
        }
        
        /// <summary>
        /// Sets AuthenticationMethod and AccessToken on top of carrier and device identifiers.
        /// </summary>
        public LoginParams(string carrierId, string deviceId, AuthenticationMethod authenticationMethod, string accessToken) : this(carrierId, deviceId)
        {
            AuthenticationMethod = authenticationMethod;
            AccessToken = accessToken;
        }

        /// <summary>
        /// Internal overload that leaves CarrierId and AccessToken null.
        /// </summary>
        internal LoginParams(AuthenticationMethod authenticationMethod, string deviceId)
        {
            AuthenticationMethod = authenticationMethod;
            DeviceId = deviceId;
        }

        /// <summary>
        /// Firebase access token.
        /// </summary>
        [StringifyIncluded]
        [ParamName("access_token")]
        public string AccessToken { get; }
        
        /// <summary>
        /// AuthenticationMethod and DeviceId carry no ParamName, so they are not named request
        /// fields here.
        /// </summary>
        [StringifyIncluded]
        public AuthenticationMethod AuthenticationMethod { get; }

        /// <summary>
        /// Uniquely identifies a device.
        /// </summary>
        [StringifyIncluded]
        public string DeviceId { get; }

        /// <summary>
        /// Unique identifier for each partner.
        /// </summary>
        [StringifyIncluded]
        [ParamName("carrier_id")]
        public string CarrierId { get; }

        /// <summary>
        /// Mobile country code.
        /// </summary>
        public string Mcc { get; set; }
        
        /// <summary>
        /// Mobile network code.
        /// </summary>
        public string Mnc { get; set; }
        
        /// <summary>
        /// Account email.
        /// </summary>
        public string Email { get; set; }

        /// <summary>
        /// Device Advertising Identifier (iOS only).
        /// </summary>
        public string Idfa {get; set; }
        
        /// <summary>
        /// TimeZone id of user device. Example: "Europe/Kiev".
        /// </summary>
        [ParamName("tz")]
        public string TimeZone { get; set; }
        
        /// <summary>
        /// Two letter ISO 639-1 language code of device.
        /// </summary>
        public string Language { get; set; }
        
        /// <summary>
        /// Two letter ISO 3166-1-alpha-2 country code of device.
        /// </summary>
        public string Country { get; set; }

        /// <summary>
        /// Name of user device. Example: "Galaxy S7".
        /// </summary>
        [ParamName("device_name")]
        public string DeviceName { get; set; }

        /// <summary>
        /// Prevents deviceId encoding on net node
        /// </summary>
        [ParamName("prevent_deviceid_encode")]
        public bool PreventDeviceIdEncode { get; set; }
        
        /// <summary>
        /// A new mapper instance is returned on each access.
        /// </summary>
        internal static LoginResponseMapper ResponseMapper => new LoginResponseMapper();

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
