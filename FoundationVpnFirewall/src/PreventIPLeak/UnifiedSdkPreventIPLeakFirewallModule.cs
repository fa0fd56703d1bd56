/*
 * Keeps the unified SDK's prevent-IP-leak module switched on only while the module properties
 * report Enabled and traffic is diverted. OnInitialize subscribes to both change events, caches
 * the current diverted state and reconciles once. Each later event reruns UpdateActivityState
 * against the latest values. OnCleanup removes both handlers.
 */
namespace Foundation.Vpn.Firewall.PreventIPLeak
{
    using System.Globalization;
    using Foundation.Annotations;
    using Foundation.Common;
    using Foundation.Firewall;
    using Foundation.Firewall.Modules;
    using Foundation.Vpn.Networking;
    using NLog;
    using UnifiedSDK.Tunnel;

    [FirewallModuleEnabledWhen(FirewallModuleEnabledConditions.VpnCustomerVpnIsActiveIsCustomerEnabled)]
    internal sealed class UnifiedSdkPreventIPLeakFirewallModule : FirewallModuleBase
    {
        private static readonly ILogger m_logger = LogManager.GetCurrentClassLogger();

        private readonly INetworkStateAwareness m_networkStateAwareness;

        private readonly IPreventIPLeakFirewallModulePropertiesInternal m_moduleProperties;

        /// <summary>
        /// Read from the network state on initialize, then kept current by IsTrafficDivertedChanged
        /// events.
        /// </summary>
        private bool m_isTrafficDiverted;

        public UnifiedSdkPreventIPLeakFirewallModule(IPreventIPLeakFirewallModulePropertiesInternal moduleProperties,
            INetworkStateAwareness networkStateAwareness)
        {
            m_networkStateAwareness = Check.NotNull(networkStateAwareness, nameof(networkStateAwareness));
            m_moduleProperties = Check.NotNull(moduleProperties, nameof(moduleProperties));
        }

        public override FirewallModulePriority Priority => FirewallModulePriority.UnifiedSdkPreventIPLeak;

        private IPreventIPLeakFirewallModulePropertiesInternal ModuleProperties => m_moduleProperties;

        protected override void OnInitialize()
        {
            m_logger.Trace("Initializing");
            ModuleProperties.EnabledChanged += HandlePreventIPLeakEnabledChanged;
            m_networkStateAwareness.IsTrafficDivertedChanged += OnIsTrafficDivertedChanged;
            // The state is read after subscribing, so a change raised between the two steps still
            // reaches the handler instead of being lost.
            m_isTrafficDiverted = m_networkStateAwareness.IsTrafficDiverted;
            UpdateActivityState();
        }

        protected override void OnCleanup()
        {
            m_logger.Trace("Cleaning up.");
            m_networkStateAwareness.IsTrafficDivertedChanged -= OnIsTrafficDivertedChanged;
            ModuleProperties.EnabledChanged -= HandlePreventIPLeakEnabledChanged;
        }

        private void UpdateActivityState()
        {
            // Both conditions must hold. For example, Enabled true with traffic not diverted gives
            // false, so an enabled SDK module is disabled.
            bool activate = ModuleProperties.Enabled && m_isTrafficDiverted;
            var module = SdkProvider.Firewall.PreventIPLeak;
            // Enable or Disable is called only when the SDK module's state differs, so repeated
            // events with the same outcome do nothing.
            if (module.IsEnabled != activate)
            {
                if (activate)
                {
                    m_logger.Trace("Enabling");
                    module.Enable();
                }
                else
                {
                    m_logger.Trace("Disabling");
                    module.Disable();
                }
            }
        }

        private void OnIsTrafficDivertedChanged(object sender, ValueEventArgs<bool> e)
        {
            m_logger.Trace("Network state change handled.");
            // The field is updated before reconciling because UpdateActivityState reads it rather
            // than the event value.
            m_isTrafficDiverted = e.Value;
            UpdateActivityState();
        }

        private void HandlePreventIPLeakEnabledChanged(object sender, ValueEventArgs<bool> e)
        {
            m_logger.Trace(CultureInfo.InvariantCulture, "{0}.{1} {2}", nameof(ModuleProperties), nameof(ModuleProperties.Enabled), e.Value);
            // Reconciling re-reads ModuleProperties.Enabled instead of using e.Value, so the
            // result follows whatever Enabled currently returns.
            UpdateActivityState();
        }
    }
}
