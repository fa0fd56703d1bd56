/*
 * Adds change events to the route-process properties, one for the flag and one for the list, each
 * carrying the new value.
 */
using System.Collections.Generic;
using Foundation.Common;

namespace Foundation.Vpn.Firewall.RouteProcesses
{
    internal interface IRouteProcessesFirewallModulePropertiesInternal : IRouteProcessesFirewallModuleProperties
    {
        event ValueEventHandler<bool> EnabledChanged;

        event ValueEventHandler<IReadOnlyCollection<string>> RouteProcessesChanged;
    }
}
