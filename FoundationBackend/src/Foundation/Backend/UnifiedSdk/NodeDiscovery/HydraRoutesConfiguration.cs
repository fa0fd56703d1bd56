/*
 * Finds which server in the default route lists a given IP address, scanning sections and then the
 * servers in each section in list order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;

namespace Foundation.Backend.UnifiedSdk.NodeDiscovery;

public sealed record HydraRoutesConfiguration(HydraRoute Default)
{
    public HydraRoute Default { get; } = Default;

    public string? TryGetServerName(IPAddress ipAddress)
    {
        foreach (var routeSection in this.Default.Sections)
        {
            foreach (var server in routeSection.Servers)
            {
                // The first server that lists the address wins, so a duplicate IP across servers
                // resolves to the earliest one.
                if (server.IPs.Any(ip => ip.Equals(ipAddress)))
                {
                    return server.Name;
                }
            }
        }

        // Reached when no server lists the address.
        return null;
    }
}

public sealed record HydraRoute(IReadOnlyList<HydraRouteSection> Sections);

public sealed record HydraRouteSection(IReadOnlyList<HydraServer> Servers);
