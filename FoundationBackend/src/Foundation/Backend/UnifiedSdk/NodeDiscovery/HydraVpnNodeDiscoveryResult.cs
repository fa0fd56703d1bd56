using Foundation.Common.Extensions;
using Newtonsoft.Json.Linq;
using UnifiedSDK.Core.Model;

namespace Foundation.Backend.UnifiedSdk.NodeDiscovery;

public class HydraVpnNodeDiscoveryResult : VpnNodeDiscoveryResultBase
{
    public HydraVpnNodeDiscoveryResult(string carrierId, Credentials credentials) : base(carrierId, credentials)
    {
        // With null or empty routes JSON both properties stay null; otherwise a parse failure
        // propagates out of the constructor.
        if (!string.IsNullOrEmpty(credentials.HydraRoutesJson))
        {
            DefaultSectionRoutes = HydraRoutesConfigurationLoader.LoadDefaultSection(JToken.Parse(credentials.HydraRoutesJson));
            // Set only after parsing succeeds, so it is never populated without
            // DefaultSectionRoutes.
            RoutesConfigurationString = credentials.HydraRoutesJson;
        }
    }

    /// <summary>
    /// Takes already parsed routes and text as given; nothing checks that they match each other.
    /// </summary>
    public HydraVpnNodeDiscoveryResult(string carrierId, Credentials credentials, HydraRoutesConfiguration defaultSectionRoutes, string routesConfigurationString) : base(carrierId, credentials)
    {
        DefaultSectionRoutes = defaultSectionRoutes;
        RoutesConfigurationString = routesConfigurationString;
    }

    /// <summary>
    /// Routes parsed from the json given in the discovery result. Can be null if the discovery result doesn't contain any.
    /// </summary>
    public HydraRoutesConfiguration? DefaultSectionRoutes { get; init; } = null!;

    /// <summary>
    /// Original routes configuration json from the discovery result.
    /// </summary>
    public string RoutesConfigurationString { get; init; } = null!;
}
