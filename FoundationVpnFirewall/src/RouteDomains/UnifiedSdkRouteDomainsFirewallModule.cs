/*
 * Firewall module, active while connected, that passes the configured list of domains to be routed
 * through the VPN to the unified SDK's firewall. It pushes the full current list from
 * ModuleProperties at initialization. It pushes it again whenever the list changes or the
 * traffic-diverted state changes; the diverted value itself is not read and serves only as a
 * trigger. OnCleanup removes the handlers that OnInitialize adds.
 */
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Firewall.Modules;
using Foundation.Vpn.Networking;
using NLog;
using System.Collections.Generic;
using System.Globalization;
using UnifiedSDK.Tunnel;

namespace Foundation.Vpn.Firewall.RouteDomains
{
    [FirewallModuleEnabledWhen(FirewallModuleEnabledConditions.Connected)]
    internal sealed class UnifiedSdkRouteDomainsFirewallModule : FirewallModuleBase
    {
        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

        private readonly INetworkStateAwareness _networkStateAwareness;
        private readonly IRouteDomainsFirewallModulePropertiesInternal _moduleProperties;

        public UnifiedSdkRouteDomainsFirewallModule(IRouteDomainsFirewallModulePropertiesInternal moduleProperties, INetworkStateAwareness networkStateAwareness)
        {
            _ = Check.NotNull(networkStateAwareness, nameof(networkStateAwareness));
            _ = Check.NotNull(moduleProperties, nameof(moduleProperties));

            _networkStateAwareness = networkStateAwareness;
            _moduleProperties = moduleProperties;
        }

        public override FirewallModulePriority Priority => FirewallModulePriority.High;

        private IRouteDomainsFirewallModulePropertiesInternal ModuleProperties => _moduleProperties;

        protected override void OnInitialize()
        {
            Logger.Trace("Initializing.");

            ModuleProperties.RouteDomainsChanged += HandleRouteDomainsChanged;
            _networkStateAwareness.IsTrafficDivertedChanged += OnIsTrafficDivertedChanged;

            // Pushes the list right away, so the SDK has the domains before any event fires.
            UpdateFirewallRules();
        }

        protected override void OnCleanup()
        {
            Logger.Trace("Cleaning up.");

            _networkStateAwareness.IsTrafficDivertedChanged -= OnIsTrafficDivertedChanged;
            ModuleProperties.RouteDomainsChanged -= HandleRouteDomainsChanged;
        }

        private void UpdateFirewallRules()
        {
            // Always sends ModuleProperties.RouteDomains, not an event payload, so each of the
            // three callers hands the SDK the whole current list.
            SdkProvider.Firewall.RouteViaVpnDomains.UpdateDomains(ModuleProperties.RouteDomains);
        }

        private void OnIsTrafficDivertedChanged(object sender, ValueEventArgs<bool> e)
        {
            Logger.Trace("Traffic diverted state changed.");

            UpdateFirewallRules();
        }

        private void HandleRouteDomainsChanged(object sender, ValueEventArgs<IReadOnlyCollection<string>> e)
        {
            // e.Value is the new collection; it is only logged, because UpdateFirewallRules reads
            // the property again.
            Logger.Trace(CultureInfo.InvariantCulture, "Property '{0}.{1}' changed to '{2}'.", nameof(IRouteDomainsFirewallModuleProperties), nameof(IRouteDomainsFirewallModuleProperties.RouteDomains), e.Value);

            UpdateFirewallRules();
        }
    }
}
