/*
 * Switches the SDK's local network defence between allowing and dropping local traffic while the
 * VPN is active, following the module's Enabled property. It acts only while traffic is diverted,
 * a state read at initialize and then tracked through IsTrafficDivertedChanged. A change of either
 * Enabled or the diverted state runs UpdateEnabled again. Handlers are attached in OnInitialize
 * and detached in OnCleanup.
 */
using System.Globalization;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Firewall;
using Foundation.Firewall.Modules;
using Foundation.Vpn.Firewall;
using Foundation.Vpn.Networking;
using JetBrains.Annotations;
using NotNullAttribute = JetBrains.Annotations.NotNullAttribute;
using NLog;
using UnifiedSDK.Tunnel;
using UnifiedSDK.Tunnel.Model.Common;
using UnifiedSDK.Tunnel.Model.Tunnel.Firewall.Modules;

namespace Foundation.Vpn.Firewall.LocalNetwork
{
    [FirewallModuleEnabledWhen(FirewallModuleEnabledConditions.VpnActive)]
    internal sealed class UnifiedSdkLocalNetworkFirewallModule : FirewallModuleBase
    {
        [NotNull]
        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

        [NotNull]
        private readonly INetworkStateAwareness _networkStateAwareness;

        /// <summary>
        /// Read from the network state on initialize, then kept current by IsTrafficDivertedChanged
        /// events.
        /// </summary>
        private bool _isTrafficDiverted;

        [NotNull]
        private readonly ILocalNetworkFirewallModulePropertiesInternal _moduleProperties;

        public UnifiedSdkLocalNetworkFirewallModule(
            [NotNull] ILocalNetworkFirewallModulePropertiesInternal moduleProperties,
            [NotNull] INetworkStateAwareness networkStateAwareness)
        {
            _networkStateAwareness = Check.NotNull(networkStateAwareness, nameof(networkStateAwareness));

            _moduleProperties = Check.NotNull(moduleProperties, nameof(moduleProperties));
        }
        public override FirewallModulePriority Priority
        {
            get { return FirewallModulePriority.Passive; }
        }

        [NotNull]
        private ILocalNetworkFirewallModulePropertiesInternal ModuleProperties
        {
            get { return _moduleProperties; }
        }

        protected override void OnInitialize()
        {
            Logger.Trace("Initialize");

            ModuleProperties.EnabledChanged += HandleLocalNetworkEnabledChanged;

            // Subscribing before reading IsTrafficDiverted means a change raised between the two
            // is still seen by the handler.
            _networkStateAwareness.IsTrafficDivertedChanged += OnIsTrafficDivertedChanged;
            _isTrafficDiverted = _networkStateAwareness.IsTrafficDiverted;
            // Applies the current setting once at startup, since no change event may follow.
            UpdateEnabled();
        }

        protected override void OnCleanup()
        {
            Logger.Trace("Cleanup");

            // Detaches both handlers; nothing here calls the defence, so its current action is
            // left in place.
            _networkStateAwareness.IsTrafficDivertedChanged -= OnIsTrafficDivertedChanged;
            ModuleProperties.EnabledChanged -= HandleLocalNetworkEnabledChanged;
        }

        private void UpdateEnabled()
        {
            // When traffic is not diverted, nothing is called on the defence, not even to turn it
            // off.
            if (_isTrafficDiverted)
            {
                ILocalNetworkModule localNetworkDefence = SdkProvider.Firewall.LocalNetworkDefence;
                // Enabled true maps to RuleAction.Allow and false to RuleAction.Drop; both
                // branches call Enable, and only the action differs.
                if (ModuleProperties.Enabled)
                {
                    Logger.Trace("Advanced local network blocking enabled");
                    localNetworkDefence.Enable(RuleAction.Allow);
                }
                else
                {
                    Logger.Trace("Advanced local network blocking disabled");
                    localNetworkDefence.Enable(RuleAction.Drop);
                }
            }
        }

        private void OnIsTrafficDivertedChanged(object sender, Foundation.Common.ValueEventArgs<bool> e)
        {
            Logger.Trace("Is Traffic diverted changed");
            // Stores the new state before UpdateEnabled reads it; when the state becomes false,
            // UpdateEnabled makes no call.
            _isTrafficDiverted = e.Value;
            UpdateEnabled();
        }

        private void HandleLocalNetworkEnabledChanged(object sender, Foundation.Common.ValueEventArgs<bool> e)
        {
            Logger.Trace<string, string, bool>(
                CultureInfo.InvariantCulture,
                "{0}.{1}: {2}",
                nameof(ModuleProperties),
                nameof(ModuleProperties.Enabled),
                e.Value);
            // Re-applies using ModuleProperties.Enabled as read inside UpdateEnabled, not e.Value.
            UpdateEnabled();
        }
    }
}
