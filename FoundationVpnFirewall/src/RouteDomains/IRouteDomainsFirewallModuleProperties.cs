/*
 * Holds a settable on/off flag and a domain list for the route-domains module.
 */
using System.Collections.Generic;

namespace Foundation.Vpn.Firewall.RouteDomains
{
    public interface IRouteDomainsFirewallModuleProperties
    {
        bool Enabled { get; set; }

        IReadOnlyCollection<string> RouteDomains { get; set; }
    }
}
