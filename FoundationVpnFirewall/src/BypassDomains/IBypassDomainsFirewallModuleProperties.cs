/*
 * Holds a settable on/off flag and a domain list for the bypass-domains module.
 */
using System.Collections.Generic;

namespace Foundation.Vpn.Firewall.BypassDomains
{
    public interface IBypassDomainsFirewallModuleProperties
    {
        bool Enabled { get; set; }

        IReadOnlyCollection<string> BypassDomains { get; set; }
    }
}
