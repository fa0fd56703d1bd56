/*
 * Wires the VPN firewall into the composition container. Register first seeds a value provider
 * through the registrar given at construction. Then, for each of seven features, it registers a
 * properties singleton under its public and internal interfaces and appends two firewall modules
 * to the IFirewallModule singleton collection, one plain and one UnifiedSdk. The two domain
 * features also register routing and route services, and a collection provider is appended last.
 */
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Common.Data;
using Foundation.Composition;
using Foundation.Firewall.Modules;
using Foundation.Vpn.Firewall.BypassDomains;
using Foundation.Vpn.Firewall.BypassProcesses;
using Foundation.Vpn.Firewall.KillSwitch;
using Foundation.Vpn.Firewall.LocalNetwork;
using Foundation.Vpn.Firewall.PreventIPLeak;
using Foundation.Vpn.Firewall.RouteDomains;
using Foundation.Vpn.Firewall.RouteProcesses;

namespace Foundation.Vpn.Firewall
{
	/// <summary>
	/// Composition component for the VPN firewall module.
	/// </summary>
	public sealed class VpnFirewallComponent : ICompositionComponent
	{
		/// <summary>
		/// The value-provider registrar is checked and kept here because Register receives only the
		/// composition registrar and needs this one for its first step.
		/// </summary>
		public VpnFirewallComponent(IValueProviderRegistrar valueProviderRegistrar) {
			Check.NotNull(valueProviderRegistrar, nameof(valueProviderRegistrar));
			_valueProviderRegistrar = valueProviderRegistrar;
		}

		/// <inheritdoc />
		public void Register(ICompositionRegistrar registrar) {
			// A null composition registrar is rejected before anything, including the value
			// provider, gets registered.
			Check.NotNull(registrar, nameof(registrar));

			// Registers the kill switch's block-filter flag (Bool.False) with the value provider
			// registrar before any module is registered; its was-connected flag is the VPN module's.
			_valueProviderRegistrar.Register(BoolValues.BlockFilterState, Valuable.Create(Bool.False));

			// modules
			registrar.RegisterSingleton(new[] { typeof(IKillSwitchFirewallModuleProperties), typeof(IKillSwitchFirewallModulePropertiesInternal) }, typeof(DefaultKillSwitchFirewallModuleProperties));
			// Each feature contributes two entries to the same IFirewallModule collection, so the
			// seven features add fourteen modules in this method.
			registrar.AppendToSingletonCollection<IFirewallModule, KillSwitchFirewallModule>();
			registrar.AppendToSingletonCollection<IFirewallModule, UnifiedSdkKillSwitchFirewallModule>();

			registrar.RegisterSingleton(new[] { typeof(IPreventIPLeakFirewallModuleProperties), typeof(IPreventIPLeakFirewallModulePropertiesInternal) }, typeof(DefaultPreventIPLeakFirewallModuleProperties));
			registrar.AppendToSingletonCollection<IFirewallModule, PreventIPLeakFirewallModule>();
			registrar.AppendToSingletonCollection<IFirewallModule, UnifiedSdkPreventIPLeakFirewallModule>();

			registrar.RegisterSingleton(new[] { typeof(IBypassProcessesFirewallModuleProperties), typeof(IBypassProcessesFirewallModulePropertiesInternal) }, typeof(DefaultBypassProcessesFirewallModuleProperties));
			registrar.AppendToSingletonCollection<IFirewallModule, BypassProcessesFirewallModule>();
			registrar.AppendToSingletonCollection<IFirewallModule, UnifiedSdkBypassProcessesFirewallModule>();

			// Both interfaces are listed in one call, so consumers can ask for either the public
			// or the internal view of the route-processes properties.
			registrar.RegisterSingleton(new[] { typeof(IRouteProcessesFirewallModuleProperties), typeof(IRouteProcessesFirewallModulePropertiesInternal) }, typeof(DefaultRouteProcessesFirewallModuleProperties));
			registrar.AppendToSingletonCollection<IFirewallModule, RouteProcessesFirewallModule>();
			registrar.AppendToSingletonCollection<IFirewallModule, UnifiedSdkRouteProcessesFirewallModule>();

			registrar.RegisterSingleton(new[] { typeof(ILocalNetworkFirewallModuleProperties), typeof(ILocalNetworkFirewallModulePropertiesInternal) }, typeof(DefaultLocalNetworkFirewallModuleProperties));
			registrar.AppendToSingletonCollection<IFirewallModule, LocalNetworkFirewallModule>();
			registrar.AppendToSingletonCollection<IFirewallModule, UnifiedSdkLocalNetworkFirewallModule>();

			registrar.RegisterSingleton(new[] { typeof(IBypassDomainsFirewallModuleProperties), typeof(IBypassDomainsFirewallModulePropertiesInternal) }, typeof(DefaultBypassDomainsFirewallModuleProperties));
			registrar.AppendToSingletonCollection<IFirewallModule, BypassDomainsFirewallModule>();
			registrar.AppendToSingletonCollection<IFirewallModule, UnifiedSdkBypassDomainsFirewallModule>();
			// Only the two domain-based features register extra services: bypass domains get a
			// domain-routing and a route service here, and route domains get their own pair below.
			registrar.RegisterSingleton<IBypassDomainRoutingService, BypassDomainRoutingService>();
			registrar.RegisterSingleton<IBypassRouteService, BypassRouteService>();

			registrar.RegisterSingleton(new[] { typeof(IRouteDomainsFirewallModuleProperties), typeof(IRouteDomainsFirewallModulePropertiesInternal) }, typeof(DefaultRouteDomainsFirewallModuleProperties));
			registrar.AppendToSingletonCollection<IFirewallModule, RouteDomainsFirewallModule>();
			registrar.AppendToSingletonCollection<IFirewallModule, UnifiedSdkRouteDomainsFirewallModule>();
			registrar.RegisterSingleton<IDomainRoutingService, DomainRoutingService>();
			registrar.RegisterSingleton<IRouteService, RouteService>();

			// This is appended after every module, as an entry in its own singleton collection
			// rather than as a single registration.
			registrar.AppendToSingletonCollection<IFirewallModuleCollectionProvider, FirewallModuleCollectionProvider>();
		}

		/// <summary>
		/// Set once in the constructor and never replaced.
		/// </summary>
		private readonly IValueProviderRegistrar _valueProviderRegistrar;
	}
}
