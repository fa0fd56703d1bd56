/*
 * Mirrors the properties object onto the SDK's manual bypass-domains module. Initialization
 * subscribes to both change events and then applies the current state once. Every change runs the
 * same sync: it enables or disables the SDK module only when its state differs from Enabled, then
 * pushes the full domain list. Cleanup unsubscribes but leaves the SDK module in whatever state it
 * was last set to.
 */
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Firewall.Modules;
using NLog;
using System.Collections.Generic;
using System.Globalization;
using UnifiedSDK.Tunnel;
using UnifiedSDK.Tunnel.Model.Tunnel.Firewall.Modules;

namespace Foundation.Vpn.Firewall.BypassDomains
{
	[FirewallModuleEnabledWhen(FirewallModuleEnabledConditions.Always)]
	internal sealed class UnifiedSdkBypassDomainsFirewallModule : FirewallModuleBase
	{
		private static readonly ILogger s_logger = LogManager.GetCurrentClassLogger();
		private readonly IBypassDomainsFirewallModulePropertiesInternal _moduleProperties;

		public UnifiedSdkBypassDomainsFirewallModule(IBypassDomainsFirewallModulePropertiesInternal moduleProperties)
		{
			this._moduleProperties = Check.NotNull(moduleProperties, nameof(moduleProperties));
		}

		public override FirewallModulePriority Priority => FirewallModulePriority.ModuleLevel;

		private IBypassDomainsFirewallModulePropertiesInternal ModuleProperties => _moduleProperties;

		protected override void OnInitialize()
		{
			s_logger.Trace("Initializing UnifiedSdkBypassDomainsFirewallModule");
			ModuleProperties.EnabledChanged += HandleBypassDomainsEnabledChanged;
			ModuleProperties.BypassDomainsChanged += HandleBypassDomainsChanged;
			// The events report only later changes, so the current values are applied here once.
			OnEnableOrDomainPropertiesChanged();
		}

		protected override void OnCleanup()
		{
			s_logger.Trace("Cleaning up UnifiedSdkBypassDomainsFirewallModule");
			ModuleProperties.EnabledChanged -= HandleBypassDomainsEnabledChanged;
			ModuleProperties.BypassDomainsChanged -= HandleBypassDomainsChanged;
		}

		private void OnEnableOrDomainPropertiesChanged()
		{
			var shouldBePresent = ModuleProperties.Enabled;
			var manualBypassDomainsModule = UnifiedSDK.Tunnel.SdkProvider.Firewall.ManualBypassDomains;
			// Enable or Disable is called only on a mismatch, so repeated syncs do not toggle a
			// module that is already in the wanted state.
			if (manualBypassDomainsModule.IsEnabled != shouldBePresent)
			{
				if (shouldBePresent)
				{
					s_logger.Trace("Enabling IBypassDomainsModule");
					manualBypassDomainsModule.Enable();
				}
				else
				{
					s_logger.Trace("Disabling IBypassDomainsModule");
					manualBypassDomainsModule.Disable();
				}
			}

			s_logger.Trace($"UnifiedSdkBypassDomainsFirewallModule >> OnEnableOrDomainPropertiesChanged >> enabled >> {string.Join(",", ModuleProperties.BypassDomains)}");
			// This runs whether Enabled is true or false, so the SDK module holds the current list
			// before it is next enabled.
			manualBypassDomainsModule.UpdateDomains(ModuleProperties.BypassDomains);
		}

		private void HandleBypassDomainsEnabledChanged(object sender, ValueEventArgs<bool> e)
		{
			s_logger.Trace(
				CultureInfo.InvariantCulture,
				$"{nameof(UnifiedSdkBypassDomainsFirewallModule)}.{nameof(HandleBypassDomainsEnabledChanged)}: {nameof(IBypassDomainsFirewallModulePropertiesInternal)}.{nameof(ModuleProperties.Enabled)} >> " +
					$"{e.Value}");
			// e.Value is not used. The sync rereads Enabled through the getter, so a quirk
			// override takes precedence over the value just set.
			OnEnableOrDomainPropertiesChanged();
		}

		private void HandleBypassDomainsChanged(object sender, ValueEventArgs<IReadOnlyCollection<string>> e)
		{
			s_logger.Trace(
				CultureInfo.InvariantCulture,
				$"{nameof(UnifiedSdkBypassDomainsFirewallModule)}.{nameof(HandleBypassDomainsEnabledChanged)}: {nameof(IBypassDomainsFirewallModuleProperties)}.{nameof(ModuleProperties.BypassDomains)} >> " +
					$"{e.Value}");
			// The new list in e.Value is ignored in favour of rereading BypassDomains, where a
			// quirk override, if present, replaces it.
			OnEnableOrDomainPropertiesChanged();
		}
	}
}
