/*
 * Firewall module, active while connected, that blocks DNS and IPv6 traffic only when traffic is
 * diverted through the tunnel and leak prevention is enabled. It listens to two events: the
 * diverted-state change from network state awareness and EnabledChanged from its properties.
 * Either event recomputes the rule set and asks the firewall context to apply it. The diverted
 * state is kept in a field because only its event supplies it. No rules are computed at
 * initialization; the first event does that.
 */
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Common.Arm;
using Foundation.Firewall.Modules;
using Foundation.Firewall.Rules;
using Foundation.Vpn.Networking;
using NLog;
using System.Collections.Generic;

namespace Foundation.Vpn.Firewall.PreventIPLeak
{
    [FirewallModuleEnabledWhen(FirewallModuleEnabledConditions.Connected)]
    internal sealed class PreventIPLeakFirewallModule : FirewallModuleBase
    {
        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

        private readonly INetworkStateAwareness _networkStateAwareness;
        /// <summary>
        /// Last value reported by IsTrafficDivertedChanged; false until that event first fires.
        /// </summary>
        private bool _isTrafficDiverted;

        private readonly IPreventIPLeakFirewallModulePropertiesInternal _moduleProperties;

        public PreventIPLeakFirewallModule(IPreventIPLeakFirewallModulePropertiesInternal moduleProperties, INetworkStateAwareness networkStateAwareness)
        {
            _ = Check.NotNull(networkStateAwareness, nameof(networkStateAwareness));
            _ = Check.NotNull(moduleProperties, nameof(moduleProperties));

            _networkStateAwareness = networkStateAwareness;
            _moduleProperties = moduleProperties;
        }

        public override FirewallModulePriority Priority => FirewallModulePriority.High;

        private IPreventIPLeakFirewallModulePropertiesInternal ModuleProperties => _moduleProperties;

        protected override void OnInitialize()
        {
            Logger.Trace("Initializing.");

            // OnCleanup removes these handlers; the two pairs must stay matched so that a
            // cleaned-up module no longer rewrites rules.
            _networkStateAwareness.IsTrafficDivertedChanged += OnIsTrafficDivertedChanged;
            ModuleProperties.EnabledChanged += HandlePreventIPLeakChanged;
        }

        protected override void OnCleanup()
        {
            Logger.Trace("Cleaning up.");

            _networkStateAwareness.IsTrafficDivertedChanged -= OnIsTrafficDivertedChanged;
            ModuleProperties.EnabledChanged -= HandlePreventIPLeakChanged;
        }

        private void OnIsTrafficDivertedChanged(object sender, ValueEventArgs<bool> e)
        {
            Logger.Trace("Traffic diverted state changed.");

            _isTrafficDiverted = e.Value;
            UpdateFilteringRules();
        }

        private void HandlePreventIPLeakChanged(object sender, ValueEventArgs<bool> e)
        {
            Logger.Trace("IsPreventIPLeakEnabled changed.");

            UpdateFilteringRules();
        }

        private void UpdateFilteringRules()
        {
            // On ARM the method returns before touching FilteringRules or the context, so the
            // current rules stay as they are.
            if (ArmHelper.IsArmMachine())
            {
                // as per need PreventDNS is not supported in ARM devices
                return;
            }

            // Both conditions are needed: diverted true and Enabled true yields the two block
            // rules, and any other combination yields an empty set.
            FilteringRules =
                // Remove the filtering rules when the tunnel is inactive.
                !_isTrafficDiverted || !ModuleProperties.Enabled
                    ? System.Array.Empty<FilteringRule>()
                    : GetFilteringRules();

            // Assigning FilteringRules is followed by this call so that the context applies the
            // new set.
            Context.UpdateRules();
        }

        private IReadOnlyCollection<FilteringRule> GetFilteringRules()
        {
            return new List<FilteringRule>
            {
                // Block DNS traffic.
                Context.CreateBlockDnsRule(),

                // Block IPv6 traffic.
                Context.CreateBlockIPv6Rule()
            };
        }
    }
}
