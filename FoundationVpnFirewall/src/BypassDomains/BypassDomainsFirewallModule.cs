/*
 * Watches incoming UDP whose remote port is 53 and parses it as DNS responses. It passes each
 * answered domain's addresses to the bypass routing service, and keeps outbound DNS filtering
 * rules in step with the module settings. OnInitialize subscribes to property, UDP and diversion
 * events, then seeds the routing service with the current domain set, or an empty set when
 * disabled. OnCleanup undoes those subscriptions and removes every route. Each settings or
 * diversion change rebuilds FilteringRules from CreateFilteringRules and calls
 * Context.UpdateRules, so the active rules follow the enabled flag, domain list, diversion state
 * and leak-prevention setting.
 */
using System.Runtime.CompilerServices;

namespace Foundation.Vpn.Firewall.BypassDomains
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Net.Sockets;
    using Foundation.Common;
    using Foundation.Firewall.Events;
    using Foundation.Annotations;
    using Foundation.Vpn.Networking;
    using Foundation.Networking;
    using Foundation.Networking.DomainName;
    using Foundation.Firewall.Modules;
    using Foundation.Firewall.Rules;
    using NLog;
    using Foundation.Vpn.Firewall.PreventIPLeak;

    [FirewallModuleEnabledWhenAttribute(FirewallModuleEnabledConditions.NetworkHasChanged)]
    internal sealed class BypassDomainsFirewallModule : FirewallModuleBase
    {
        private static readonly ILogger Logger =
            LogManager.GetCurrentClassLogger();

        private readonly INetworkAdapterInfoService _networkAdapterInfoService;
        private readonly INetworkStateAwareness _networkStateAwareness;
        private readonly IPreventIPLeakFirewallModuleProperties _preventIPLeakFirewallModuleProperties;
        private readonly INetworkInterfaceCatalog _networkInterfaceCatalog;
        /// <summary>
        /// Source of the Enabled flag and BypassDomains list; handlers read these values here
        /// rather than from their event arguments.
        /// </summary>
        private readonly IBypassDomainsFirewallModulePropertiesInternal _moduleProperties;
        private readonly IDnsPacketParser _dnsPacketParser;
        private readonly IBypassDomainRoutingService _bypassDomainRoutingService;
        private readonly IDnsCacheService _dnsCacheService;

        public BypassDomainsFirewallModule(
            INetworkAdapterInfoService networkAdapterInfoService,
            INetworkStateAwareness networkStateAwareness,
            IPreventIPLeakFirewallModuleProperties preventIPLeakFirewallModuleProperties,
            INetworkInterfaceCatalog networkInterfaceCatalog,
            IBypassDomainsFirewallModulePropertiesInternal moduleProperties,
            IDnsPacketParser dnsPacketParser,
            IBypassDomainRoutingService bypassDomainRoutingService,
            IDnsCacheService dnsCacheService)
        {
            Check.NotNull(networkAdapterInfoService, nameof(networkAdapterInfoService));
            Check.NotNull(networkStateAwareness, nameof(networkStateAwareness));
            Check.NotNull(preventIPLeakFirewallModuleProperties, nameof(preventIPLeakFirewallModuleProperties));
            Check.NotNull(networkInterfaceCatalog, nameof(networkInterfaceCatalog));
            Check.NotNull(moduleProperties, nameof(moduleProperties));
            Check.NotNull(dnsPacketParser, nameof(dnsPacketParser));
            Check.NotNull(bypassDomainRoutingService, nameof(bypassDomainRoutingService));
            Check.NotNull(dnsCacheService, nameof(dnsCacheService));

            _networkAdapterInfoService = networkAdapterInfoService;
            _networkStateAwareness = networkStateAwareness;
            _preventIPLeakFirewallModuleProperties = preventIPLeakFirewallModuleProperties;
            _networkInterfaceCatalog = networkInterfaceCatalog;
            _moduleProperties = moduleProperties;
            _dnsPacketParser = dnsPacketParser;
            _bypassDomainRoutingService = bypassDomainRoutingService;
            _dnsCacheService = dnsCacheService;
        }

        public override FirewallModulePriority Priority => FirewallModulePriority.Maximum;

        protected override void OnInitialize()
        {
            // All four subscriptions are removed in OnCleanup; adding a handler here without
            // removing it there would keep it attached after cleanup.
            _moduleProperties.BypassDomainsChanged += HandleBypassDomainsChanged;
            _moduleProperties.EnabledChanged += HandleEnabledChanged;

            Context.UdpEvents.Receive += HandleUdpReceive;
            _networkStateAwareness.IsTrafficDivertedChanged += HandleIsTrafficDivertedChanged;

            // Seeds the routing service before any change event arrives; when disabled it gets an
            // empty set instead of the configured domains.
            _bypassDomainRoutingService.InvalidateDomains(
                _moduleProperties.Enabled
                    ? _moduleProperties.BypassDomains
                    : Enumerable.Empty<string>());
        }

        protected override void OnCleanup()
        {
            _networkStateAwareness.IsTrafficDivertedChanged -= HandleIsTrafficDivertedChanged;
            Context.UdpEvents.Receive -= HandleUdpReceive;

            _moduleProperties.BypassDomainsChanged -= HandleBypassDomainsChanged;
            _moduleProperties.EnabledChanged -= HandleEnabledChanged;

            // Runs after the handlers are detached, so a late DNS response cannot add routes once
            // they have been cleaned.
            _bypassDomainRoutingService.CleanAllRoutes();
        }

        private void HandleUdpReceive(object sender, ValueEventArgs<IUdpDataEventParameters> e)
        {
            var udpEvent = e.Value;
            // A null event value is ignored rather than dereferenced.
            if (udpEvent == null)
            {
                return;
            }

            // Only datagrams whose remote end is port 53 are treated as DNS responses; all other
            // UDP passes through untouched.
            if (udpEvent.RemoteEndPoint.Port == 53)
            {
                try
                {
                    // Malformed packets raise InvalidDataException and are dropped; any other
                    // exception from the parser or from route handling propagates to the event
                    // source.
                    var dnsResponse = _dnsPacketParser.ParseResponse(udpEvent.Data.Span);
                    ProcessDnsResponse(dnsResponse);
                }
                catch (InvalidDataException)
                {
                    // Skip invalid DNS responses.
                }
            }
        }

        private void ProcessDnsResponse(DnsResponse e)
        {
            // Nothing is routed while the module is disabled or the domain list is empty, even
            // though DNS traffic is still parsed.
            if (!_moduleProperties.Enabled || !_moduleProperties.BypassDomains.Any())
            {
                return;
            }

            // Answers are grouped case-insensitively, so "example.com" and "EXAMPLE.com" answers
            // give one group with both addresses, keyed by whichever spelling appears first.
            foreach (var answer in e.Answers.GroupBy(answer => answer.Domain, answer => answer.Address, StringComparer.OrdinalIgnoreCase))
            {
                _bypassDomainRoutingService.TryAddBypassRoutes(answer.Key, answer);
            }
        }

        private void HandleIsTrafficDivertedChanged(object sender, ValueEventArgs<bool> e)
        {
            // When diversion stops, all routes are removed first; the rebuilt rule set is then
            // empty, because CreateFilteringRules requires diversion.
            if (!e.Value)
            {
                _bypassDomainRoutingService.CleanAllRoutes();
            }

            // ToArray runs the lazy iterator once, so the rules reflect the state at this moment
            // rather than when they are later enumerated.
            FilteringRules = CreateFilteringRules().ToArray();
            Context.UpdateRules();
        }

        private IEnumerable<FilteringRule> CreateFilteringRules()
        {
            // Yields no rules unless traffic is diverted, the module is enabled and at least one
            // domain is configured.
            if (_networkStateAwareness.IsTrafficDiverted &&
                _moduleProperties.Enabled &&
                _moduleProperties.BypassDomains.Any())
            {
                // With leak prevention on, each rule is bound to a tunnel adapter address;
                // otherwise one rule covers outbound DNS from any local address.
                if (_preventIPLeakFirewallModuleProperties.Enabled)
                {
                    // If the tunnel interface is not in the catalog, no rules are produced at all.
                    if (_networkInterfaceCatalog.TryGetNetworkInterface(
                        _networkAdapterInfoService.TunnelAdapterInterfaceIndex, out var tunnelNetworkInterface))
                    {
                        // Addresses for which IsAny is true are dropped, so a tunnel with one IPv4
                        // and one IPv6 address yields two rules named by their address family.
                        var tunnelNetworkAddresses = tunnelNetworkInterface.GetIpAddresses()
                            .Where(x => !x.IsAny())
                            .Select(x => x.Address);
                        foreach (var address in tunnelNetworkAddresses)
                        {
                            yield return Context.CreateFilteringRule($"VPN: Bypass Domain DNS Rule ({address.AddressFamily})")
                                .WithFilteringFlags(FilteringFlags.SkipOnStop)
                                .WithProtocol(ProtocolType.Udp)
                                .WithRemotePort(53)
                                .WithDirection(FilteringRuleDirection.Outbound)
                                .WithAddressFamily(address.AddressFamily)
                                .WithLocalIPAddress(address)
                                .Build();
                        }
                    }
                }
                else
                {
                    yield return Context.CreateFilteringRule("VPN: Bypass Domain DNS Rule (any)")
                        .WithFilteringFlags(FilteringFlags.SkipOnStop)
                        .WithProtocol(ProtocolType.Udp)
                        .WithRemotePort(53)
                        .WithDirection(FilteringRuleDirection.Outbound)
                        .Build();
                }
            }
        }

        private void HandleEnabledChanged(object sender, ValueEventArgs<bool> e)
        {
            // Logs the event's value, but the invalidation below reads Enabled from the properties
            // object.
            Logger.Trace(CultureInfo.InvariantCulture, "{0}: {1} = {2}.", nameof(HandleEnabledChanged), nameof(e.Value), e.Value);
            _bypassDomainRoutingService.InvalidateDomains(
                _moduleProperties.Enabled
                    ? _moduleProperties.BypassDomains
                    : Enumerable.Empty<string>());
            FilteringRules = CreateFilteringRules().ToArray();
            Context.UpdateRules();
        }

        private void HandleBypassDomainsChanged(object sender, ValueEventArgs<IReadOnlyCollection<string>> e)
        {
            // Logs int.MinValue when the event carries a null collection, which keeps it distinct
            // from a real count of zero.
            Logger.Trace(CultureInfo.InvariantCulture, "{0}: {1} = {2}.", nameof(HandleBypassDomainsChanged), nameof(e.Value.Count), e.Value?.Count ?? int.MinValue);

            // The DNS cache is cleared only while traffic is diverted; the domains are invalidated
            // and the rules rebuilt in either case.
            if (_networkStateAwareness.IsTrafficDiverted)
            {
                _dnsCacheService.ClearCache();
            }

            // Uses the same domain selection as OnInitialize and HandleEnabledChanged; a disabled
            // module sends an empty set even when domains are configured.
            _bypassDomainRoutingService.InvalidateDomains(
                _moduleProperties.Enabled
                    ? _moduleProperties.BypassDomains
                    : Enumerable.Empty<string>());

            FilteringRules = CreateFilteringRules().ToArray();
            Context.UpdateRules();
        }
    }
}
