/*
 * Adds change events to the route-domain properties, one for the flag and one for the list, each
 * carrying the new value.
 */
using System.Collections.Generic;
using Foundation.Common;

namespace Foundation.Vpn.Firewall.RouteDomains
{
    internal interface IRouteDomainsFirewallModulePropertiesInternal : IRouteDomainsFirewallModuleProperties
    {
        event ValueEventHandler<bool> EnabledChanged;

        event ValueEventHandler<IReadOnlyCollection<string>> RouteDomainsChanged;
    }
}
