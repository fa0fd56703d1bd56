/*
 * Carries the values for a request that provides a connection to a chosen VPN node: access token,
 * node, protocol type, certificate flag, SDK and app versions, and several optional settings.
 * ParamName gives the request name of most values, and every property marked StringifyIncluded
 * appears in the text ToString builds. Seven constructors form a chain in which each one calls the
 * overload with one parameter fewer and then stores its own extra value.
 */
using Backend.UserApi.Attributes;
using Backend.UserApi.Extensions;
using Backend.UserApi.Misc;

using System;
using Backend.UserApi.Mappers;
using Backend.UserApi.Model.Nodes;

namespace Backend.UserApi.Parameters
{
    public class ProvideParams
    {
        #region Properties

        [StringifyIncluded]
        [ParamName("access_token")]
        public string AccessToken => _accessToken;

        /// <summary>
        /// VpnNode has no ParamName, unlike the other request values, but it is still part of the
        /// string form.
        /// </summary>
        [StringifyIncluded]
        public VpnNode VpnNode => _vpnNode;

        [StringifyIncluded]
        [ParamName("type")]
        public ProtocolType Type => _type;

        /// <summary>
        /// This is the only property with a setter, so the certificate flag can change after
        /// construction while every other value stays fixed.
        /// </summary>
        [StringifyIncluded]
        [ParamName("cert")]
        public bool WithCertificate
        {
            get => _withCertificate;
            set => _withCertificate = value;
        }

        [ParamName("sdk_version")]
        [StringifyIncluded]
        public string SdkVersion => _sdkVersion;

        [StringifyIncluded]
        [ParamName("app_version")]
        public string AppVersion => _appVersion;

        [ParamName("config_version")]
        [StringifyIncluded]
        public string ConfigVersion => _configVersion;

        [StringifyIncluded]
        [ParamName("ipv6")]
        public bool IPv6 => _ipv6;

        [ParamName("profile")]
        [StringifyIncluded]
        public string Profile => _profile;

        [StringifyIncluded]
        [ParamName("custom_dns")]
        public string CustomDns => _customDns;

        [StringifyIncluded]
        [ParamName("user_dns")]
        public string UserDns => _userDns;

        [StringifyIncluded]
        [ParamName("hydra_routes")]
        public bool HydraRoutes => _hydraRoutes;

        /// <summary>
        /// Builds a new mapper on every read instead of keeping one.
        /// </summary>
        internal static ProvideResponseMapper ResponseMapper => new ProvideResponseMapper();

        #endregion

        private readonly string _accessToken = default;

        private readonly VpnNode _vpnNode = default;

        private readonly ProtocolType _type = default;

        private bool _withCertificate = default;

        private readonly string _sdkVersion = default;

        private readonly string _appVersion = default;

        private readonly string _configVersion = default;

        private readonly bool _ipv6 = default;

        private readonly string _profile = default;

        private readonly string _customDns = default;

        private readonly string _userDns = default;

        private readonly bool _hydraRoutes = default;

        /// <summary>
        /// Base of the chain, which sets the six values every instance has. configVersion, ipv6,
        /// profile, customDns, userDns and hydraRoutes keep their defaults (null or false) unless a
        /// longer overload is used.
        /// </summary>
        public ProvideParams(VpnNode vpnNode, string accessToken, bool withCertificate,
                             ProtocolType type, string sdkVersion, string appVersion)
        {
            _vpnNode = vpnNode;
            _accessToken = accessToken;
            // Goes through the property setter, which writes the same field as a direct
            // assignment.
            WithCertificate = withCertificate;
            _type = type;
            _sdkVersion = sdkVersion;
            _appVersion = appVersion;
        }

        /// <summary>
        /// In each chained overload the this(...) call runs first, so the body's single assignment
        /// comes after all shorter constructors have run. For example, the eight-argument form sets
        /// the six base values, then configVersion, then ipv6.
        /// </summary>
        public ProvideParams(VpnNode vpnNode, string accessToken, bool withCertificate,
                             ProtocolType type, string sdkVersion, string appVersion, string configVersion)
            : this(vpnNode, accessToken, withCertificate, type, sdkVersion, appVersion) => _configVersion = configVersion;

        public ProvideParams(VpnNode vpnNode, string accessToken, bool withCertificate,
                             ProtocolType type, string sdkVersion, string appVersion, string configVersion, bool ipv6)
            : this(vpnNode, accessToken, withCertificate, type, sdkVersion, appVersion, configVersion) => _ipv6 = ipv6;

        public ProvideParams(VpnNode vpnNode, string accessToken, bool withCertificate,
                             ProtocolType type, string sdkVersion, string appVersion, string configVersion, bool ipv6, string profile)
            : this(vpnNode, accessToken, withCertificate, type, sdkVersion, appVersion, configVersion, ipv6) => _profile = profile;

        public ProvideParams(VpnNode vpnNode, string accessToken, bool withCertificate,
                             ProtocolType type, string sdkVersion, string appVersion, string configVersion, bool ipv6, string profile, string customDns)
            : this(vpnNode, accessToken, withCertificate, type, sdkVersion, appVersion, configVersion, ipv6, profile) => _customDns = customDns;

        public ProvideParams(VpnNode vpnNode, string accessToken, bool withCertificate,
                             ProtocolType type, string sdkVersion, string appVersion, string configVersion, bool ipv6, string profile, string customDns, string userDns)
            : this(vpnNode, accessToken, withCertificate, type, sdkVersion, appVersion, configVersion, ipv6, profile, customDns) => _userDns = userDns;

        /// <summary>
        /// This is the longest overload and the only one that sets hydraRoutes, because that value
        /// is passed to no shorter constructor.
        /// </summary>
        public ProvideParams(VpnNode vpnNode, string accessToken, bool withCertificate,
                             ProtocolType type, string sdkVersion, string appVersion, string configVersion, bool ipv6, string profile, string customDns, string userDns, bool hydraRoutes)
            : this(vpnNode, accessToken, withCertificate, type, sdkVersion, appVersion, configVersion, ipv6, profile, customDns, userDns) => _hydraRoutes = hydraRoutes;

        public override string ToString() => this.AttributesToString();
    }
}
