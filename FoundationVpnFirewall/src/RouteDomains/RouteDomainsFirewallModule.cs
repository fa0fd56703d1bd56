/*
 * Reads incoming UDP packets from remote port 53 as DNS responses and passes each answered domain
 * with its addresses to the domain routing service, which adds routes for them. The enabled flag,
 * the domain list and the traffic-diverted state each have a handler. Each handler updates routing
 * state (invalidating domains, cleaning routes or adding reserved API routes), rebuilds the
 * module's filtering rules and then asks the context to apply them. The rules allow outbound UDP
 * DNS queries only while traffic is diverted, the module is enabled and at least one domain is
 * configured. Handlers attached in OnInitialize are detached in OnCleanup, which then removes all
 * routes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Firewall.Events;
using Foundation.Firewall.Modules;
using Foundation.Firewall.Rules;
using Foundation.Networking;
using Foundation.Networking.DomainName;
using Foundation.Vpn.Firewall.PreventIPLeak;
using Foundation.Vpn.Networking;
using NLog;

namespace Foundation.Vpn.Firewall.RouteDomains
{
    [FirewallModuleEnabledWhen(FirewallModuleEnabledConditions.TrafficDiverted)]
    internal sealed class RouteDomainsFirewallModule : FirewallModuleBase
    {
        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();
        private readonly INetworkAdapterInfoService _networkAdapterInfoService;
        private readonly INetworkStateAwareness _networkStateAwareness;
        private readonly IPreventIPLeakFirewallModuleProperties _preventIPLeakFirewallModuleProperties;
        private readonly INetworkInterfaceCatalog _networkInterfaceCatalog;
        private readonly IRouteDomainsFirewallModulePropertiesInternal _routeDomainsFirewallModuleProperties;
        private readonly IDnsPacketParser _dnsPacketParser;
        private readonly IDomainRoutingService _domainRoutingService;
        private readonly IDnsCacheService _dnsCacheService;

        /// <summary>
        /// Every dependency is checked before any field is assigned, so a null argument throws
        /// before the instance holds partial state.
        /// </summary>
        public RouteDomainsFirewallModule(
            INetworkAdapterInfoService networkAdapterInfoService,
            INetworkStateAwareness networkStateAwareness,
            IPreventIPLeakFirewallModuleProperties preventIPLeakFirewallModuleProperties,
            INetworkInterfaceCatalog networkInterfaceCatalog,
            IRouteDomainsFirewallModulePropertiesInternal routeDomainsFirewallModuleProperties,
            IDnsPacketParser dnsPacketParser,
            IDomainRoutingService domainRoutingService,
            IDnsCacheService dnsCacheService)
        {
            Check.NotNull(networkAdapterInfoService, nameof(networkAdapterInfoService));
            Check.NotNull(networkStateAwareness, nameof(networkStateAwareness));
            Check.NotNull(preventIPLeakFirewallModuleProperties, nameof(preventIPLeakFirewallModuleProperties));
            Check.NotNull(networkInterfaceCatalog, nameof(networkInterfaceCatalog));
            Check.NotNull(routeDomainsFirewallModuleProperties, nameof(routeDomainsFirewallModuleProperties));
            Check.NotNull(dnsPacketParser, nameof(dnsPacketParser));
            Check.NotNull(domainRoutingService, nameof(domainRoutingService));
            Check.NotNull(dnsCacheService, nameof(dnsCacheService));

            _networkAdapterInfoService = networkAdapterInfoService;
            _networkStateAwareness = networkStateAwareness;
            _preventIPLeakFirewallModuleProperties = preventIPLeakFirewallModuleProperties;
            _networkInterfaceCatalog = networkInterfaceCatalog;
            _routeDomainsFirewallModuleProperties = routeDomainsFirewallModuleProperties;
            _dnsPacketParser = dnsPacketParser;
            _domainRoutingService = domainRoutingService;
            _dnsCacheService = dnsCacheService;
        }

        #region overrides

        public override FirewallModulePriority Priority => FirewallModulePriority.RouteDomains;

        protected override void OnInitialize()
        {
            // Each subscription made here is removed in OnCleanup; adding a handler here without
            // removing it there would keep it attached after cleanup.
            _routeDomainsFirewallModuleProperties.RouteDomainsChanged += HandleRouteDomainsChanged;
            _routeDomainsFirewallModuleProperties.EnabledChanged += HandleEnabledChanged;

            Context.UdpEvents.Receive += HandleUdpReceive;
            _networkStateAwareness.IsTrafficDivertedChanged += HandleIsTrafficDivertedChanged;

            // initial invalidation
            _domainRoutingService.InvalidateDomains(
                _routeDomainsFirewallModuleProperties.Enabled
                    ? _routeDomainsFirewallModuleProperties.RouteDomains
                    : Enumerable.Empty<string>());
        }

        protected override void OnCleanup()
        {
            // Handlers are detached before routes are cleaned, so later events from these sources
            // cannot add routes or rules after the cleanup.
            _networkStateAwareness.IsTrafficDivertedChanged -= HandleIsTrafficDivertedChanged;
            Context.UdpEvents.Receive -= HandleUdpReceive;

            _routeDomainsFirewallModuleProperties.RouteDomainsChanged -= HandleRouteDomainsChanged;
            _routeDomainsFirewallModuleProperties.EnabledChanged -= HandleEnabledChanged;

            // remove routes
            _domainRoutingService.CleanAllRoutes();
        }

        #endregion

        #region private

        private void HandleUdpReceive(
            object sender,
            ValueEventArgs<IUdpDataEventParameters> e)
        {
            var args = e.Value;
            // A null payload carries nothing to parse and is ignored.
            if (args is null)
            {
                return;
            }

            // parse DNS responses coming from remote port 53
            if (args.RemoteEndPoint.Port == 53)
            {
                // Only InvalidDataException is caught, so a malformed DNS payload is silently
                // dropped; any other exception from the parser or from HandleDnsResponse
                // propagates to the event source.
                try
                {
                    var message = _dnsPacketParser.ParseResponse(args.Data.Span);
                    HandleDnsResponse(message);
                }
                catch (InvalidDataException)
                {
                }
            }
        }

        private void HandleDnsResponse(DnsResponse e)
        {
            // Both checks read the current properties, so responses arriving while disabled or
            // with an empty domain list add no routes.
            if (!_routeDomainsFirewallModuleProperties.Enabled
                || !_routeDomainsFirewallModuleProperties.RouteDomains.Any())
            {
                return;
            }

            var groupIpAddressesByDomain = e.Answers
                .GroupBy(
                    static answer => answer.Domain,
                    static answer => answer.Address,
                    StringComparer.OrdinalIgnoreCase);
            foreach (var addressesGroupedByDomain in groupIpAddressesByDomain)
            {
                // attempt to add routes for this domain
                _domainRoutingService.TryAddRoutes(
                    addressesGroupedByDomain.Key,
                    addressesGroupedByDomain);
            }
        }

        private void HandleIsTrafficDivertedChanged(object sender, ValueEventArgs<bool> e)
        {
            // Leaving the diverted state removes all routes, whatever the enabled flag. Entering
            // it adds reserved API routes only when enabled.
            if (!e.Value)
            {
                _domainRoutingService.CleanAllRoutes();
            }
            else if (_routeDomainsFirewallModuleProperties.Enabled)
            {
                _domainRoutingService.AddReservedApiRoutes();
            }

            // Rules are rebuilt in both branches. When traffic is no longer diverted,
            // CreateFilteringRules yields nothing, so the module's rules become an empty array.
            FilteringRules = CreateFilteringRules().ToArray();
            Context.UpdateRules();
        }

        /// <summary>
        /// This is a lazy iterator. Every caller materializes it with ToArray at once, so the
        /// properties and interface state are read at that moment.
        /// </summary>
        private IEnumerable<FilteringRule> CreateFilteringRules()
        {
            // add rules to allow outbound DNS queries while traffic is diverted
            if (_networkStateAwareness.IsTrafficDiverted
                && _routeDomainsFirewallModuleProperties.Enabled
                && _routeDomainsFirewallModuleProperties.RouteDomains.Any())
            {
                // allow only the tunnel adapter ip addresses when IP leak prevention is enabled
                if (_preventIPLeakFirewallModuleProperties.Enabled)
                {
                    // If the tunnel interface cannot be found, no rule is yielded at all, not even
                    // the any-address rule, so this module then allows no DNS queries.
                    if (!_networkInterfaceCatalog.TryGetNetworkInterface(
                        _networkAdapterInfoService.TunnelAdapterInterfaceIndex,
                        out var networkInterface))
                    {
                        yield break;
                    }

                    // allow UDP packets to remote port 53 from each tunnel adapter address
                    var addresses = networkInterface.GetIpAddresses()
                        .Where(
                            static x => !x.IsAny())
                        .Select(
                            static x => x.Address);

                    // Unspecified addresses are filtered out first. The rule name includes only
                    // the address family, so an adapter with one IPv4 and one IPv6 address yields
                    // ALLOW_DNS_QUERY_InterNetwork and ALLOW_DNS_QUERY_InterNetworkV6.
                    foreach (var address in addresses)
                    {
                        yield return Context.CreateFilteringRule($"ALLOW_DNS_QUERY_{address.AddressFamily}")
                            .WithFilteringFlags(FilteringFlags.DefinesLocalPort)
                            .WithProtocol(ProtocolType.Udp)
                            .WithRemotePort(53)
                            .WithDirection(FilteringRuleDirection.Outbound)
                            .WithAddressFamily(address.AddressFamily)
                            .WithLocalIPAddress(address)
                            .Build();
                    }
                }
                // allow UDP packets of any address family to remote port 53
                else
                {
                    // Without leak prevention, one rule sets neither address family nor local
                    // address, so queries from any local address match.
                    yield return Context.CreateFilteringRule("ALLOW_DNS_QUERY_ANY")
                        .WithFilteringFlags(FilteringFlags.DefinesLocalPort)
                        .WithProtocol(ProtocolType.Udp)
                        .WithRemotePort(53)
                        .WithDirection(FilteringRuleDirection.Outbound)
                        .Build();
                }
            }
        }

        /// <summary>
        /// The decision reads Enabled from the properties rather than from e.Value; the event value
        /// is only logged. Unlike a domain-list change, this handler does not clear the DNS cache.
        /// </summary>
        private void HandleEnabledChanged(object sender, ValueEventArgs<bool> e)
        {
            Logger.Trace(
                CultureInfo.InvariantCulture,
                nameof(RouteDomainsFirewallModule) + ".{0}: {1} = {2}",
                nameof(HandleEnabledChanged),
                "enabled",
                e.Value);

            // Disabling invalidates with an empty sequence; enabling invalidates with the current
            // list.
            _domainRoutingService.InvalidateDomains(
                _routeDomainsFirewallModuleProperties.Enabled
                    ? _routeDomainsFirewallModuleProperties.RouteDomains
                    : Enumerable.Empty<string>());
            // Rules are rebuilt because Enabled is one of the three conditions in
            // CreateFilteringRules.
            FilteringRules = CreateFilteringRules().ToArray();
            Context.UpdateRules();
        }

        /// <summary>
        /// A null payload is logged with count int.MinValue, which keeps it distinct from an empty
        /// list logged as 0. Domains are then read from the properties, not from e.Value.
        /// </summary>
        private void HandleRouteDomainsChanged(object sender, ValueEventArgs<IReadOnlyCollection<string>> e)
        {
            Logger.Trace(
                CultureInfo.InvariantCulture,
                nameof(RouteDomainsFirewallModule) + ".{0}: {1} = {2}",
                nameof(HandleRouteDomainsChanged),
                "count",
                e.Value?.Count ?? int.MinValue);

            // clear DNS cache when
            // route domains changed
            if (_networkStateAwareness.IsTrafficDiverted)
            {
                _dnsCacheService.ClearCache();
            }

            // recompute domain routes after route domains changed
            _domainRoutingService.InvalidateDomains(
                _routeDomainsFirewallModuleProperties.Enabled
                    ? _routeDomainsFirewallModuleProperties.RouteDomains
                    : Enumerable.Empty<string>());

            // update firewall rules
            FilteringRules = CreateFilteringRules().ToArray();
            // FilteringRules must be assigned before UpdateRules, as in the other handlers, so the
            // context applies the freshly built rules.
            Context.UpdateRules();
        }

        #endregion
    }
}
