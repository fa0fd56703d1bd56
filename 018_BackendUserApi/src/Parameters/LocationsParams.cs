/*
 * Gathers the inputs for a locations request through two constructors that fill different fields.
 * One sets the SDK and app versions with IPv6 forced off. The other sets the IPv6 flag and leaves
 * both version strings null.
 */
using Backend.UserApi.Attributes;
using Backend.UserApi.Extensions;
using Backend.UserApi.Misc;

namespace Backend.UserApi.Parameters
{
    public class LocationsParams
    {
        private readonly string _accessToken;
        private readonly ProtocolType _protocolType;
        private readonly bool _ipv6;
        private readonly string _sdkVersion;
        private readonly string _appVersion;

        public LocationsParams(string accessToken, ProtocolType protocolType, string sdkVersion, string appVersion)
        {
            _accessToken = accessToken;
            _protocolType = protocolType;
            _ipv6 = false;
            _sdkVersion = sdkVersion;
            _appVersion = appVersion;
        }

        public LocationsParams(string accessToken, ProtocolType protocolType, bool ipv6)
        {
            _accessToken = accessToken;
            _protocolType = protocolType;
            _ipv6 = ipv6;
        }

        /// <summary>
        /// Unlike the other properties here and the access tokens in the sibling parameter classes,
        /// this one has no ParamName attribute.
        /// </summary>
        [StringifyIncluded]
        public string AccessToken => _accessToken;

        [StringifyIncluded]
        [ParamName("type")]
        public ProtocolType ProtocolType => _protocolType;

        [ParamName("ipv6")]
        [StringifyIncluded]
        public bool IPv6 => _ipv6;

        [StringifyIncluded]
        [ParamName("sdk_version")]
        public string SdkVersion => _sdkVersion;

        [StringifyIncluded]
        [ParamName("app_version")]
        public string AppVersion => _appVersion;

        /// <summary>
        /// An instance property, not static as in the sibling classes, so a LocationsParams object
        /// is needed to reach it; each read builds a new mapper.
        /// </summary>
        internal Mappers.LocationsResponseMapper ResponseMapper => new Mappers.LocationsResponseMapper();

        public override string ToString() => this.AttributesToString();
    }
}
