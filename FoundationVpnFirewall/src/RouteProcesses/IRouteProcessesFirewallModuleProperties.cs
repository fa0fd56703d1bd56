/*
 * Holds a settable on/off flag and a process list for the route-processes module.
 */
using System.Collections.Generic;

namespace Foundation.Vpn.Firewall.RouteProcesses
{
    public interface IRouteProcessesFirewallModuleProperties
    {
        bool Enabled { get; set; }

        IReadOnlyCollection<string> RouteProcesses { get; set; }
    }
}
