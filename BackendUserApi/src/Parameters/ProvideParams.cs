/*
 * Parameters for the provide request, which asks for connection data for a VpnNode. The
 * constructors form a chain: each overload calls the one with one fewer argument, then sets its
 * own extra value. Any argument left out keeps its default, which is null for strings and false
 * for flags. The other properties carry ParamName key names such as access_token and cert, while
 * VpnNode has none. ResponseMapper hands out a ProvideResponseMapper.
 */
using System;
using Backend.UserApi.Extensions;
using Backend.UserApi.Mappers;
using Backend.UserApi.Misc;
using Backend.UserApi.Attributes;
using Backend.UserApi.Model.Nodes;

namespace Backend.UserApi.Parameters
{
    public class ProvideParams
    {
        /// <summary>
        /// Base overload with the six required values; ConfigVersion, IPv6, Profile, CustomDns,
        /// UserDns and HydraRoutes stay at their defaults.
        /// </summary>
        public ProvideParams(
            VpnNode vpnNode,
            string accessToken,
            bool withCertificate,
            ProtocolType type,
            string sdkVersion,
            string appVersion
        )
        {
            VpnNode = vpnNode;
            AccessToken = accessToken;
            WithCertificate = withCertificate;
            Type = type;
            SdkVersion = sdkVersion;
            AppVersion = appVersion;
        }

        /// <summary>
        /// Adds configVersion; for example, passing "2" as the last argument sets ConfigVersion to
        /// "2" and leaves IPv6 false and Profile null.
        /// </summary>
        public ProvideParams(
            VpnNode vpnNode,
            string accessToken,
            bool withCertificate,
            ProtocolType type,
            string sdkVersion,
            string appVersion,
            string configVersion
        ): this(vpnNode, accessToken, withCertificate, type, sdkVersion, appVersion)
        {
            ConfigVersion = configVersion;
        }

        /// <summary>
        /// Adds ipv6 after the config-version overload has run.
        /// </summary>
        public ProvideParams(
            VpnNode vpnNode,
            string accessToken,
            bool withCertificate,
            ProtocolType type,
            string sdkVersion,
            string appVersion,
            string configVersion,
            bool ipv6
        ) : this(vpnNode, accessToken, withCertificate, type, sdkVersion,  appVersion, configVersion)
        {
            IPv6 = ipv6;
        }

        /// <summary>
        /// Adds profile; every earlier value is already set by the chain before this body runs.
        /// </summary>
        public ProvideParams(
            VpnNode vpnNode,
            string accessToken,
            bool withCertificate,
            ProtocolType type,
            string sdkVersion,
            string appVersion,
            string configVersion,
            bool ipv6,
            string profile
        ) : this(vpnNode, accessToken, withCertificate, type, sdkVersion,  appVersion, configVersion, ipv6)
        {
            Profile = profile;
        }

        /// <summary>
        /// Adds a custom DNS value on top of the profile overload.
        /// </summary>
        public ProvideParams(
            VpnNode vpnNode,
            string accessToken,
            bool withCertificate,
            ProtocolType type,
            string sdkVersion,
            string appVersion,
            string configVersion,
            bool ipv6,
            string profile,
            string customDns
        ) : this(vpnNode, accessToken, withCertificate, type, sdkVersion,  appVersion, configVersion, ipv6, profile)
        {
            CustomDns = customDns;
        }

        /// <summary>
        /// Adds a user DNS value; customDns must still be passed, possibly as null, to reach this
        /// overload.
        /// </summary>
        public ProvideParams(
            VpnNode vpnNode,
            string accessToken,
            bool withCertificate,
            ProtocolType type,
            string sdkVersion,
            string appVersion,
            string configVersion,
            bool ipv6,
            string profile,
            string customDns,
            string userDns
        ) : this(vpnNode, accessToken, withCertificate, type, sdkVersion,  appVersion, configVersion, ipv6, profile, customDns)
        {
            UserDns = userDns;
        }

        /// <summary>
        /// Full overload: a call here runs all seven constructor bodies, base first, so each
        /// property is assigned exactly once.
        /// </summary>
        public ProvideParams(
            VpnNode vpnNode,
            string accessToken,
            bool withCertificate,
            ProtocolType type,
            string sdkVersion,
            string appVersion,
            string configVersion,
            bool ipv6,
            string profile,
            string customDns,
            string userDns,
            bool hydraRoutes
        ) : this(vpnNode, accessToken, withCertificate, type, sdkVersion,  appVersion, configVersion, ipv6, profile, customDns, userDns)
        {
            HydraRoutes = hydraRoutes;
        }

        [StringifyIncluded]
        [ParamName("access_token")]
        public string AccessToken { get; }

        /// <summary>
        /// Has StringifyIncluded but no ParamName, unlike every other property in this class.
        /// </summary>
        [StringifyIncluded]
        public VpnNode VpnNode { get; }

        [StringifyIncluded]
        [ParamName("type")]
        public ProtocolType Type { get; }

        /// <summary>
        /// Unlike the other properties, WithCertificate has a public setter, so callers can change
        /// it after construction.
        /// </summary>
        [StringifyIncluded]
        [ParamName("cert")]
        public bool WithCertificate { get; set; }
        
        [StringifyIncluded]
        [ParamName("sdk_version")]
        public string SdkVersion { get; }

        [StringifyIncluded]
        [ParamName("app_version")]
        public string AppVersion { get; }
        
        [StringifyIncluded]
        [ParamName("config_version")]
        public string ConfigVersion { get; }
        
        [StringifyIncluded]
        [ParamName("ipv6")]
        public bool IPv6 { get; }

        [StringifyIncluded]
        [ParamName("profile")]
        public string Profile { get; }
        
        [StringifyIncluded]
        [ParamName("custom_dns")]
        public string CustomDns { get; }

        [StringifyIncluded]
        [ParamName("user_dns")]
        public string UserDns { get; }

        [StringifyIncluded]
        [ParamName("hydra_routes")]
        public bool HydraRoutes { get; }

        /// <summary>
        /// Expression-bodied, so each read creates a new mapper instance.
        /// </summary>
        internal static ProvideResponseMapper ResponseMapper => new ProvideResponseMapper();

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
