/*
 * Builds a HydraRoutesConfiguration from a parsed JSON token. It deserializes the token into
 * HydraRoutesDefaultSection, then maps only its "default" route down through sections to servers.
 * A null deserialization result throws InvalidOperationException, and so does a missing default
 * route.
 */
using System;
using System.Linq;
using System.Net;
using Newtonsoft.Json.Linq;

namespace Foundation.Backend.UnifiedSdk.NodeDiscovery;

internal static class HydraRoutesConfigurationLoader
{
    public static HydraRoutesConfiguration LoadDefaultSection(JToken json)
    {
        var hydraRoutesDefaultSection = json.ToObject<HydraRoutesDefaultSection>()
                                        ?? throw new InvalidOperationException("Expected to see region json configuration.");

        return new HydraRoutesConfiguration(Convert(hydraRoutesDefaultSection.Default ?? throw new InvalidOperationException("Expected to see default route.")));
    }

    /// <summary>
    /// A route or section whose array is absent keeps it null, and Select then throws
    /// ArgumentNullException.
    /// </summary>
    private static HydraRoute Convert(HydraRoutesDefaultSection.Route x) => new (x.Sections.Select(Convert).ToArray());

    private static HydraRouteSection Convert(HydraRoutesDefaultSection.RouteSection x) => new (x.Servers.Select(Convert).ToArray());

    /// <summary>
    /// IPAddress.Parse throws FormatException on any malformed entry, so one bad address fails the
    /// whole load.
    /// </summary>
    private static HydraServer Convert(HydraRoutesDefaultSection.Server x) => new (x.Name, x.IPs.Select(ip => IPAddress.Parse(ip)).ToArray());
}
