using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Common.Networking;
using Foundation.Firewall.Modules;
using Foundation.Firewall.Rules;
using Foundation.Vpn.Networking;
using NLog;

namespace Foundation.Vpn.Firewall.LocalNetwork
{
    /// <summary>
    /// While traffic goes through the tunnel, lets traffic to the local (private and link-local)
    /// networks through when Enabled is on, and blocks it when it is off.
    /// </summary>
    [FirewallModuleEnabledWhen(FirewallModuleEnabledConditions.TrafficDiverted)]
    internal sealed class LocalNetworkFirewallModule : FirewallModuleBase
    {
        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// The address ranges reserved for local networks (RFC 1918, RFC 3927, RFC 4193, RFC 4291).
        /// </summary>
        private static readonly IPNetworkPrefix[] LocalNetworks =
        {
            new IPNetworkPrefix(IPAddress.Parse("10.0.0.0"), 8),
            new IPNetworkPrefix(IPAddress.Parse("172.16.0.0"), 12),
            new IPNetworkPrefix(IPAddress.Parse("192.168.0.0"), 16),
            new IPNetworkPrefix(IPAddress.Parse("169.254.0.0"), 16),
            new IPNetworkPrefix(IPAddress.Parse("fc00::"), 7),
            new IPNetworkPrefix(IPAddress.Parse("fe80::"), 10)
        };

        private readonly ILocalNetworkFirewallModulePropertiesInternal _moduleProperties;
        /// <summary>
        /// Supplies IsTrafficDiverted, which decides whether any rules exist at all.
        /// </summary>
        private readonly INetworkStateAwareness _networkStateAwareness;

        public LocalNetworkFirewallModule(
            [NotNull] ILocalNetworkFirewallModulePropertiesInternal moduleProperties,
            [NotNull] INetworkStateAwareness networkStateAwareness)
        {
            _moduleProperties = Check.NotNull(moduleProperties, nameof(moduleProperties));
            _networkStateAwareness = Check.NotNull(networkStateAwareness, nameof(networkStateAwareness));
        }

        public override FirewallModulePriority Priority => FirewallModulePriority.Passive;

        protected override void OnInitialize()
        {
            Logger.Trace("Initialize");
            // Both events share one handler. The event value is only logged, and the rules are
            // always rebuilt from current state.
            _moduleProperties.EnabledChanged += HandleChanged;
            _networkStateAwareness.IsTrafficDivertedChanged += HandleChanged;
            // Builds the rules once at start so they match the current state before any event
            // fires.
            UpdateFilteringRules();
        }

        protected override void OnCleanup()
        {
            Logger.Trace("Cleanup");
            _networkStateAwareness.IsTrafficDivertedChanged -= HandleChanged;
            _moduleProperties.EnabledChanged -= HandleChanged;
        }

        private void HandleChanged(object sender, ValueEventArgs<bool> e)
        {
            Logger.Trace(CultureInfo.InvariantCulture, "Changed: {0}", e.Value);
            UpdateFilteringRules();
        }

        private void UpdateFilteringRules()
        {
            // ToArray runs the lazy iterator now, so the rules reflect the state at this moment
            // rather than when the firewall later reads them.
            FilteringRules = CreateFilteringRules().ToArray();
            // The context must re-apply the rules; assigning FilteringRules alone has no effect.
            Context.UpdateRules();
        }

        private IEnumerable<FilteringRule> CreateFilteringRules()
        {
            // When traffic is not diverted the set is empty, so local networks are neither allowed
            // nor blocked by this module.
            if (!_networkStateAwareness.IsTrafficDiverted)
            {
                yield break;
            }

            // One flag applies to every prefix. With Enabled off, all six ranges are blocked in
            // both directions.
            var flags = _moduleProperties.Enabled ? FilteringFlags.Allow : FilteringFlags.Block;
            foreach (var network in LocalNetworks)
            {
                // The address family is taken from each prefix, so the IPv4 ranges produce IPv4
                // rules and the IPv6 ranges produce IPv6 rules.
                yield return Context.CreateFilteringRule($"VPN: Local network {network}")
                    .WithProtocol(System.Net.Sockets.ProtocolType.Unspecified)
                    .WithAddressFamily(network.Prefix.AddressFamily)
                    .WithDirection(FilteringRuleDirection.Both)
                    .WithRemoteIPNetworkPrefix(network)
                    .WithFilteringFlags(flags)
                    .Build();
            }
        }
    }
}
