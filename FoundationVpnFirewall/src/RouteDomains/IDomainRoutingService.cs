/*
 * Has the same shape as the bypass routing contract, with one extra AddReservedApiRoutes call:
 * adding routes per domain, replacing the domain set, and clearing everything.
 */
using System.Collections.Generic;
using System.Net;

namespace Foundation.Vpn.Firewall.RouteDomains
{
    internal interface IDomainRoutingService
    {
        bool TryAddRoutes(string domain, IEnumerable<IPAddress> addresses);

        void AddReservedApiRoutes();

        void InvalidateDomains(IEnumerable<string> newDomainsToBypass);

        void CleanAllRoutes();
    }
}
