/*
 * Declares how routes are added for a domain's addresses, how the domain set is replaced, and how
 * all routes are cleared.
 */
using System.Collections.Generic;
using System.Net;

namespace Foundation.Vpn.Firewall.BypassDomains
{
    internal interface IBypassDomainRoutingService
    {
        bool TryAddBypassRoutes(string domain, IEnumerable<IPAddress> addresses);

        void InvalidateDomains(IEnumerable<string> newDomainsToBypass);

        void CleanAllRoutes();
    }
}
