/*
 * Installs and removes bypass routes for IP addresses resolved from domains on a configurable
 * bypass list. TryAddBypassRoutes receives a domain and its addresses and checks the domain
 * against the current list. On a match it asks the route service for one route per address and
 * records each accepted address under its domain. A route attempt that throws
 * NetworkInformationException is retried in the background. InvalidateDomains swaps in a new list
 * and deletes routes recorded for names that left it, CleanAllRoutes and Dispose delete every
 * recorded route, and all access to the recorded domain–address pairs goes through one lock.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Threading;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Vpn.Firewall.Collections;
using NLog;

namespace Foundation.Vpn.Firewall.BypassDomains
{
    internal sealed class BypassDomainRoutingService : IBypassDomainRoutingService, IDisposable
    {
        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();
        private readonly IBypassRouteService _bypassRouteService;
        private readonly ResolvedDomainsCollection _resolvedDomains;
        private readonly object _resolvedDomainsLock;
        /// <summary>
        /// InvalidateDomains replaces this set as a whole, and readers use it without the lock, so
        /// a reader sees either the old set or the new one.
        /// </summary>
        private ImmutableHashSet<string> _domainsToBypass;

        public BypassDomainRoutingService(IBypassRouteService bypassRouteService)
        {
            Check.NotNull(bypassRouteService, nameof(bypassRouteService));
            _bypassRouteService = bypassRouteService;
            _resolvedDomains = new ResolvedDomainsCollection();
            _resolvedDomainsLock = new object();
            _domainsToBypass = ImmutableHashSet<string>.Empty;
        }

        public bool TryAddBypassRoutes(string domain, IEnumerable<IPAddress> addresses)
        {
            Logger.Trace(CultureInfo.InvariantCulture, "{0}(domain = '{1}'): ...", nameof(TryAddBypassRoutes), domain);

            if (_domainsToBypass.Any(domainToBypass => domain.Equals(domainToBypass, StringComparison.OrdinalIgnoreCase) ||
                domain.EndsWith(domainToBypass.StartsWith(".", StringComparison.Ordinal) ? domainToBypass : "." + domainToBypass, StringComparison.OrdinalIgnoreCase)))
            {
                foreach (var address in addresses)
                {
                    Logger.Info(CultureInfo.InvariantCulture, "AddBypassRoutes(domain = {0}, address = {1})", domain, address);
                    AddRoute(domain, address);
                }

                // Returns true as soon as the domain matches, even if some routes failed or are
                // still being retried in the background.
                return true;
            }

            return false;
        }

        private void AddRoute(string domain, IPAddress address)
        {
            try
            {
                // Only addresses the route service reports as added are recorded, so later deletes
                // are issued only for addresses recorded here.
                if (_bypassRouteService.AddBypassRoute(address))
                {
                    lock (_resolvedDomainsLock)
                    {
                        _resolvedDomains.Add(domain, address);
                    }
                }
            }
            catch (NetworkInformationException)
            {
                Logger.Info(CultureInfo.InvariantCulture, "AddBypassRoutes(domain = {0}, address = {1}): retrying...", domain, address);
                AddRouteDelayed(domain, address);
            }
        }

        private void AddRouteDelayed(string domain, IPAddress address)
        {
            // Runs on the thread pool so the caller is not held up. Attempts are about one second
            // apart, five at most, and the loop ends at the first attempt that does not throw,
            // whether or not AddBypassRoute returns true.
            Task.Run(() =>
            {
                for (var i = 0; i < 5; i++)
                {
                    try
                    {
                        Thread.Sleep(1000);

                        if (_bypassRouteService.AddBypassRoute(address))
                        {
                            Logger.Info(CultureInfo.InvariantCulture, "AddBypassRoutes(domain = {0}, address = {1})", domain, address);

                            lock (_resolvedDomainsLock)
                            {
                                _resolvedDomains.Add(domain, address);
                            }
                        }
                    }
                    catch (NetworkInformationException)
                    {
                        // When i is 4, the fifth and last attempt has failed, so the failure is
                        // logged before the loop runs out.
                        if (i >= 4)
                        {
                            Logger.Error(CultureInfo.InvariantCulture, "AddBypassRoutes(domain = {0}, address = {1}): GIVING UP", domain, address);
                        }
                        continue;
                    }

                    break;
                }
            });
        }

        public void InvalidateDomains(IEnumerable<string> newDomainsToBypass)
        {
            Logger.Trace(CultureInfo.InvariantCulture, "InvalidateDomains(...)");

            var oldDomainsToBypass = _domainsToBypass;
            // The new set compares names case-insensitively, so "Example.com" and "example.com"
            // become one entry.
            _domainsToBypass = newDomainsToBypass.ToImmutableHashSet(StringComparer.OrdinalIgnoreCase);
            // Names on the old list but not on the new one; names kept on both lists keep their
            // routes.
            var domainsWithoutBypass = oldDomainsToBypass.Except(_domainsToBypass);

            lock (_resolvedDomainsLock)
            {
                // Remove bypass routes only of the domains were removed from the list of bypassed
                foreach (var domain in domainsWithoutBypass)
                {
                    foreach (var address in _resolvedDomains.GetAddresses(domain))
                    {
                        Logger.Info(CultureInfo.InvariantCulture, "DeleteBypassRoute(domain = '{0}', address = '{1}')", domain, address);
                        _bypassRouteService.DeleteBypassRoute(address);
                    }

                    // Removes the domain's recorded addresses after their routes are deleted, so a
                    // later CleanAllRoutes does not delete them a second time.
                    _resolvedDomains.Remove(domain);
                }
            }
        }

        public void CleanAllRoutes()
        {
            Logger.Trace(CultureInfo.InvariantCulture, "CleanAllRoutes(...)");

            lock (_resolvedDomainsLock)
            {
                // Enumerating the collection yields every recorded address across all domains.
                foreach (var address in _resolvedDomains)
                {
                    _bypassRouteService.DeleteBypassRoute(address);
                }

                _resolvedDomains.Clear();
            }
        }

        public void Dispose()
        {
            CleanAllRoutes();
        }
    }
}
