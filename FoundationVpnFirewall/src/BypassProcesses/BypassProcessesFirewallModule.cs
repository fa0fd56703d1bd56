using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Firewall.Modules;
using Foundation.Firewall.Rules;
using Foundation.Networking;
using Foundation.Vpn.Networking;
using NLog;

namespace Foundation.Vpn.Firewall.BypassProcesses
{
    /// <summary>
    /// While traffic goes through the tunnel, binds the sockets of the listed processes to the
    /// addresses of the primary adapter, so their traffic goes around the tunnel.
    /// </summary>
    [FirewallModuleEnabledWhen(FirewallModuleEnabledConditions.TrafficDiverted)]
    internal sealed class BypassProcessesFirewallModule : FirewallModuleBase
    {
        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

        private readonly IBypassProcessesFirewallModulePropertiesInternal _moduleProperties;
        private readonly INetworkStateAwareness _networkStateAwareness;
        private readonly INetworkAdapterInfoService _networkAdapterInfoService;
        private readonly INetworkInterfaceCatalog _networkInterfaceCatalog;

        public BypassProcessesFirewallModule(
            IBypassProcessesFirewallModulePropertiesInternal moduleProperties,
            INetworkStateAwareness networkStateAwareness,
            INetworkAdapterInfoService networkAdapterInfoService,
            INetworkInterfaceCatalog networkInterfaceCatalog)
        {
            _moduleProperties = Check.NotNull(moduleProperties, nameof(moduleProperties));
            _networkStateAwareness = Check.NotNull(networkStateAwareness, nameof(networkStateAwareness));
            _networkAdapterInfoService = Check.NotNull(networkAdapterInfoService, nameof(networkAdapterInfoService));
            _networkInterfaceCatalog = Check.NotNull(networkInterfaceCatalog, nameof(networkInterfaceCatalog));
        }

        public override FirewallModulePriority Priority => FirewallModulePriority.Critical;

        protected override void OnInitialize()
        {
            Logger.Trace("Initializing.");

            // The three events share one generic handler because each one rebuilds the rules,
            // whatever the value.
            _moduleProperties.EnabledChanged += HandlePropertiesChanged;
            _moduleProperties.BypassProcessesChanged += HandlePropertiesChanged;
            _networkStateAwareness.IsTrafficDivertedChanged += HandlePropertiesChanged;
            // Adapter changes can change the primary interface index and its addresses, which the
            // rules read.
            _networkAdapterInfoService.InfoChanged += HandleAdapterInfoChanged;

            // Builds the rules once at start, because the events fire only on later changes.
            UpdateBindingRules();
        }

        /// <summary>
        /// Only the subscriptions are undone here; BindingRules keeps its last value.
        /// </summary>
        protected override void OnCleanup()
        {
            Logger.Trace("Cleaning up.");

            _networkAdapterInfoService.InfoChanged -= HandleAdapterInfoChanged;
            _networkStateAwareness.IsTrafficDivertedChanged -= HandlePropertiesChanged;
            _moduleProperties.BypassProcessesChanged -= HandlePropertiesChanged;
            _moduleProperties.EnabledChanged -= HandlePropertiesChanged;
        }

        private void HandlePropertiesChanged<T>(object sender, ValueEventArgs<T> e)
        {
            Logger.Trace(CultureInfo.InvariantCulture, "Changed: {0}", e.Value);
            UpdateBindingRules();
        }

        private void HandleAdapterInfoChanged(object sender, System.EventArgs e)
        {
            UpdateBindingRules();
        }

        private void UpdateBindingRules()
        {
            // ToArray runs the builder once, so the rule set is fixed before UpdateRules applies
            // it.
            BindingRules = CreateBindingRules().ToArray();
            Context.UpdateRules();
        }

        /// <summary>
        /// Nothing while traffic is not diverted, the module is off, or the primary adapter is
        /// not found; otherwise one rule per process and primary adapter address.
        /// </summary>
        private IEnumerable<BindingRule> CreateBindingRules()
        {
            // Each failing condition replaces the rules with an empty set instead of leaving
            // earlier bindings to old adapter addresses.
            if (!_networkStateAwareness.IsTrafficDiverted || !_moduleProperties.Enabled
                || !_networkInterfaceCatalog.TryGetNetworkInterface(_networkAdapterInfoService.PrimaryAdapterInterfaceIndex, out var primaryInterface))
            {
                return Enumerable.Empty<BindingRule>();
            }

            return ProcessBindingRules.Create(Context, primaryInterface, _moduleProperties.BypassProcesses);
        }
    }
}
