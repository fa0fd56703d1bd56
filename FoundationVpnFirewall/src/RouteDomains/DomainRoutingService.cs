using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Vpn.Firewall.Collections;
using NLog;

namespace Foundation.Vpn.Firewall.RouteDomains
{
    /// <summary>
    /// Routes the addresses of the listed domains (and their subdomains) through the tunnel, and
    /// remembers them per domain so they can be removed when a domain leaves the list.
    /// </summary>
    internal sealed class DomainRoutingService : IDomainRoutingService, IDisposable
    {
        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();
        private readonly IRouteService _routeService;
        private readonly ResolvedDomainsCollection _resolvedDomains;
        private readonly object _resolvedDomainsLock;
        private ImmutableHashSet<string> _domainsToRoute;

        public DomainRoutingService(IRouteService routeService)
        {
            Check.NotNull(routeService, nameof(routeService));
            _routeService = routeService;
            _resolvedDomains = new ResolvedDomainsCollection();
            _resolvedDomainsLock = new object();
            _domainsToRoute = ImmutableHashSet<string>.Empty;
        }

        /// <summary>
        /// Returns true when the domain matched a listed domain, even if some routes could not be
        /// added.
        /// </summary>
        public bool TryAddRoutes(string domain, IEnumerable<IPAddress> addresses)
        {
            Logger.Trace(CultureInfo.InvariantCulture, "{0}(domain = '{1}'): ...", nameof(TryAddRoutes), domain);

            if (!_domainsToRoute.Any(domainToRoute => domain.Equals(domainToRoute, StringComparison.OrdinalIgnoreCase) ||
                domain.EndsWith(domainToRoute.StartsWith(".", StringComparison.Ordinal) ? domainToRoute : "." + domainToRoute, StringComparison.OrdinalIgnoreCase)))
            {
                return false;
            }

            foreach (var address in addresses)
            {
                try
                {
                    // Only routes this service added are recorded, so cleanup deletes nothing else.
                    if (_routeService.AddRoute(address))
                    {
                        Logger.Info(CultureInfo.InvariantCulture, "AddRoutes(domain = {0}, address = {1})", domain, address);
                        lock (_resolvedDomainsLock)
                        {
                            _resolvedDomains.Add(domain, address);
                        }
                    }
                }
                catch (NetworkInformationException exception)
                {
                    Logger.Warn(exception, CultureInfo.InvariantCulture, "AddRoutes(domain = {0}, address = {1}) failed", domain, address);
                }
            }

            return true;
        }

        /// <summary>
        /// Resolves the listed domains in the background and routes their addresses, so domains
        /// whose answers were cached before the tunnel came up are routed too.
        /// </summary>
        public void AddReservedApiRoutes()
        {
            var domains = _domainsToRoute;
            Task.Run(() =>
            {
                foreach (var domain in domains)
                {
                    try
                    {
                        TryAddRoutes(domain, Dns.GetHostAddresses(domain));
                    }
                    catch (SocketException exception)
                    {
                        Logger.Warn(CultureInfo.InvariantCulture, "Resolving {0} failed: {1}", domain, exception.Message);
                    }
                }
            });
        }

        public void InvalidateDomains(IEnumerable<string> newDomainsToBypass)
        {
            Logger.Trace(CultureInfo.InvariantCulture, "InvalidateDomains(...)");

            var oldDomainsToRoute = _domainsToRoute;
            _domainsToRoute = newDomainsToBypass.ToImmutableHashSet(StringComparer.OrdinalIgnoreCase);
            // Only domains dropped from the list lose their routes.
            var domainsWithoutRoute = oldDomainsToRoute.Except(_domainsToRoute);

            lock (_resolvedDomainsLock)
            {
                foreach (var domain in domainsWithoutRoute)
                {
                    foreach (var address in _resolvedDomains.GetAddresses(domain))
                    {
                        Logger.Info(CultureInfo.InvariantCulture, "DeleteRoute(domain = '{0}', address = '{1}')", domain, address);
                        _routeService.DeleteRoute(address);
                    }

                    _resolvedDomains.Remove(domain);
                }
            }
        }

        public void CleanAllRoutes()
        {
            Logger.Trace(CultureInfo.InvariantCulture, "CleanAllRoutes(...)");

            lock (_resolvedDomainsLock)
            {
                foreach (var address in _resolvedDomains)
                {
                    _routeService.DeleteRoute(address);
                }

                _resolvedDomains.Clear();
            }
        }

        /// <summary>
        /// Disposing removes every route this service added.
        /// </summary>
        public void Dispose()
        {
            CleanAllRoutes();
        }
    }
}
