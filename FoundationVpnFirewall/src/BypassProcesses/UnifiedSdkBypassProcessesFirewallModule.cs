/*
 * Keeps the SDK firewall's manual bypass-processes module in line with the bypass-processes
 * settings. On initialization it subscribes to both change events and applies the current settings
 * once. Every later change to either setting re-applies the whole configuration, and cleanup only
 * unsubscribes.
 */
using System.Collections.Generic;
using System.Globalization;

using NLog;

using UnifiedSDK.Tunnel;
using UnifiedSDK.Tunnel.Model.Tunnel.Firewall.Modules;

using Foundation.Annotations;
using Foundation.Common;
using Foundation.Firewall.Modules;

namespace Foundation.Vpn.Firewall.BypassProcesses
{
    [FirewallModuleEnabledWhen(FirewallModuleEnabledConditions.ProtectionEnabled)]
    internal sealed class UnifiedSdkBypassProcessesFirewallModule : FirewallModuleBase
    {
        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

        public UnifiedSdkBypassProcessesFirewallModule(IBypassProcessesFirewallModulePropertiesInternal moduleProperties)
        {
            ModuleProperties = Check.NotNull(moduleProperties, nameof(moduleProperties));
        }

        public override FirewallModulePriority Priority => FirewallModulePriority.Critical;

        private IBypassProcessesFirewallModulePropertiesInternal ModuleProperties { get; }

        protected override void OnInitialize()
        {
            Logger.Trace("Initializing Bypass Processes Blocked module for the tunnel...");

            // Subscribing before the first apply means a change raised while that apply runs still
            // triggers another apply.
            ModuleProperties.EnabledChanged += HandleBypassProcessesEnabledChanged;
            ModuleProperties.BypassProcessesChanged += HandleBypassProcessesChanged;

            // Applies the settings once at startup, because the events report only later changes.
            ConfigureBypassProcesses();
        }

        protected override void OnCleanup()
        {
            // Only the subscriptions are removed; the SDK module's enabled state and process list
            // stay as last applied.
            Logger.Trace("Cleaning Bypass Processes Blocked module routes for the tunnel...");

            ModuleProperties.EnabledChanged -= HandleBypassProcessesEnabledChanged;
            ModuleProperties.BypassProcessesChanged -= HandleBypassProcessesChanged;
        }

        private void ConfigureBypassProcesses()
        {
            var moduleEnabled = ModuleProperties.Enabled;

            var module = SdkProvider.Firewall.ManualBypassProcesses;
            // Enable or Disable is called only when the SDK module's state differs from the
            // desired flag, so repeated applies do not toggle it.
            if (module.IsEnabled != moduleEnabled)
            {
                if (moduleEnabled)
                {
                    Logger.Trace("Enabling Bypass Processes Blocked module on tunnel...");

                    module.Enable();
                }
                else
                {
                    Logger.Trace("Disabling Bypass Processes Blocked module...");

                    module.Disable();
                }
            }

            // The list is pushed on every apply, including when the module is disabled, so it is
            // already current if the module is enabled later.
            Logger.Trace("Applying BypassProcesses = " + string.Join(",", ModuleProperties.BypassProcesses));

            module.UpdateProcesses(ModuleProperties.BypassProcesses);
        }

        private void HandleBypassProcessesEnabledChanged(object sender, ValueEventArgs<bool> e)
        {
            Logger.Trace(CultureInfo.InvariantCulture, "{0}.{1} changed to {2}", nameof(IBypassProcessesFirewallModuleProperties), nameof(ModuleProperties.Enabled), e.Value);
            // Both handlers ignore the event value and re-read the properties, so quirk overrides
            // in the getters still take effect.
            ConfigureBypassProcesses();
        }

        private void HandleBypassProcessesChanged(object sender, ValueEventArgs<IReadOnlyCollection<string>> e)
        {
            Logger.Trace(CultureInfo.InvariantCulture, "{0}.{1} changed to {2}", nameof(IBypassProcessesFirewallModuleProperties), nameof(ModuleProperties.BypassProcesses), e.Value);
            ConfigureBypassProcesses();
        }
    }
}
