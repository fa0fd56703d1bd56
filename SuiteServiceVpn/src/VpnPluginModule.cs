using System.Collections.Generic;
using System.Linq;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Common.Data;
using Foundation.Common.Data.Persistence;
using Foundation.Common.Partner;
using Foundation.UnifiedAuthentication.State;
using Foundation.Composition;
using Foundation.Sdk.Composition.Modularity;
using Foundation.Vpn;
using Foundation.Vpn.Auto.Connect;
using Foundation.Vpn.Auto.Disconnect;
using Foundation.Vpn.Auto.Reconnect;
using Foundation.Vpn.Auto.Triggers;
using Microsoft.Extensions.Logging;
using Suite.Service.Vpn.AutoConnectDisconnect;
using Suite.Service.Vpn.Config;
using Suite.Service.Vpn.Connection;
using Suite.Service.Vpn.Settings;
using Suite.Service.Vpn.Statistics;

namespace Suite.Service.Vpn
{
	/// <summary>
	/// Defines the VPN module: the VPN session and its protocol, and the service's connection,
	/// settings, statistics and communication over them.
	/// </summary>
	internal sealed class VpnPluginModule : UnloadableModule<IServiceRegistry>
	{
		public VpnPluginModule( ILogger<UnloadableModule<IServiceRegistry>> logger, IApplicationModule parent,
			IValueProviderCatalog valueProviderCatalog, IDataContainer dataContainer )
			: base( logger, parent, new NotifyLoadedModuleBehavior() )
		{
			m_ValueProviderCatalog = Check.NotNull( valueProviderCatalog, nameof( valueProviderCatalog ) );
			m_DataContainer = Check.NotNull( dataContainer, nameof( dataContainer ) );
		}

		/// <summary>
		/// This name also selects the data container opened below, so stored values live under
		/// "Vpn".
		/// </summary>
		public override string Name => "Vpn";

		/// <summary>
		/// This is an iterator, so the child catalog, the container and the valuables are built
		/// again each time the sequence is enumerated.
		/// </summary>
		protected override IEnumerable<ICompositionComponent> Components
		{
			get
			{
				// The host's catalog takes no keys once it has been read, so the module's stored
				// flags go in a catalog of its own that falls back to the host's.
				var valueProviderCatalog = ValueProviderCatalog.CreateChild( m_ValueProviderCatalog );
				var container = m_DataContainer.Open( Name );
				// Each stored flag reads false until a value has been saved under its key in the
				// module's container.
				valueProviderCatalog.Register<Bool>( ValueIds.Vpn.Connected, container.CreateValuable( ValueIds.Vpn.Connected, Bool.False ) );
				valueProviderCatalog.Register<Bool>( ValueIds.VpnWasConnectedManuallyValueId, container.CreateValuable( ValueIds.VpnWasConnectedManuallyValueId, Bool.False ) );
				valueProviderCatalog.Register<Bool>( SuiteValueProvider.SecureWirelessConnections, container.CreateValuable( SuiteValueProvider.SecureWirelessConnections, Bool.False ) );
				// Kept in a local because the same instance goes to the hotspot trigger below. The
				// trigger therefore watches exactly the value that is registered here.
				var secureUnsafeHotspots = container.CreateValuable( Constants.Settings.SecureUnsafeHotspots, Bool.False );
				valueProviderCatalog.Register<Bool>( Constants.Settings.SecureUnsafeHotspots, secureUnsafeHotspots );
				valueProviderCatalog.Register<Bool>( Constants.Settings.IsSecuredHotspotsNotification, container.CreateValuable( Constants.Settings.IsSecuredHotspotsNotification, Bool.False ) );
				// With nothing stored, the location reads as the recommended setting.
				valueProviderCatalog.Register<string>( SettingKeys.VpnSettingKeys.VpnLocation, container.CreateValuable( SettingKeys.VpnSettingKeys.VpnLocation, SettingKeys.VpnSettings.LocationRecommended ) );
				// The recent-locations list is stored through data contract serialization and
				// starts empty.
				valueProviderCatalog.Register<List<string>>( SettingKeys.VpnSettingKeys.RecentLocationsKey, container.CreateDataContractValuable( SettingKeys.VpnSettingKeys.RecentLocationsKey, new List<string>() ) );
				// The partner backend's own HTTP handler stays off; the partner sessions' access tokens
				// start empty and are set on sign-in to the partner backend.
				valueProviderCatalog.Register<Bool>( "partnersdkApi-useCustomHttpClientHandler", Valuable.Create( Bool.False ) );
				// These values are made by Valuable.Create, not by the container, so they are not
				// stored and start over on each build.
				valueProviderCatalog.Register<string?>( CommonPartnerValues.ACCESS_TOKEN, Valuable.Create<string?>( null ) );
				valueProviderCatalog.Register<string?>( UnifiedSDPartnerValues.ACCESS_TOKEN, Valuable.Create<string?>( null ) );

				yield return CompositionComponent.Create( registrar =>
				{
					// Both the catalog and registrar interfaces resolve to the child catalog, so
					// later registrations land there and not in the host's.
					registrar.RegisterInstance<IValueProviderCatalog>( valueProviderCatalog, true );
					registrar.RegisterInstance<IValueProviderRegistrar>( valueProviderCatalog, true );
				} );
				yield return new Foundation.Backend.BackendComponent();
				yield return new Foundation.Backend.PartnerBackendComponent();
				yield return new Foundation.UnifiedAuthentication.UnifiedAuthenticationComponent();
				yield return new Foundation.UnifiedAuthentication.State.UnifiedAuthenticationStateComponent();
				// The tunnel's firewall: the NetFilter driver, the firewall over it and the VPN's modules
				// (kill switch, IP leak prevention, bypass and route lists), before the VPN session.
				yield return new Foundation.Firewall.NetFilter.NetFilterSdkComponent();
				yield return new Foundation.Firewall.FirewallComponent();
				yield return new Foundation.Vpn.Firewall.VpnFirewallComponent( valueProviderCatalog );
				yield return new Foundation.Vpn.Service.VpnServiceComponent();
				yield return new Foundation.Vpn.WireGuard.WireGuardComponent();

				// The public address lookups, and the user's address they give as the VPN connects and
				// disconnects.
				yield return new Foundation.Networking.Web.WebNetworkingComponent();
				yield return CompositionComponent.Create( registrar => registrar.RegisterSingleton<Foundation.Vpn.UserIP.IUserIPInformationService, Foundation.Vpn.UserIP.UserIPInformationService>() );
				yield return new Communication.VpnCommunicationComponent();
				yield return new Reporting.VpnServiceTrackingComponent();
				yield return CompositionComponent.Create( registrar =>
				{
					registrar.RegisterSingleton<IVpnConnectionService, VpnConnectionService>();
					registrar.RegisterSingleton<IConnectionHealthStatus, ConnectionHealthStatus>();
					registrar.RegisterSingleton<IVpnSettingsService, VpnSettingsService>();
					registrar.RegisterSingleton<ILocationsProvider, LocationsProvider>();
					registrar.RegisterSingleton<IVpnSessionHistoryTrimSetting, VpnSessionHistoryTrimSetting>();
					registrar.RegisterSingleton<IVpnActiveSessionInfoStorage, VpnActiveSessionInfoStorage>();
					registrar.RegisterSingleton<IVpnCompletedSessionsInfoStorage, VpnCompletedSessionsInfoStorage>();
					// A single instance serves both the active-session and completed-sessions
					// interfaces.
					registrar.RegisterSingleton<IVpnActiveSessionInfoService, IVpnCompletedSessionsInfoService, VpnSessionInfoService>();
					// Appended as a container scope service as well, because the class also
					// implements IContainerScopeService.
					registrar.AppendContainerScopeService<VpnSessionInfoService>();
					registrar.RegisterSingleton<Foundation.Vpn.BandwidthLimit.IUserTrafficService, UserTrafficService>();

					// Automatic connect and disconnect: the triggers that start a check, and the
					// conditions it asks.
					registrar.RegisterSingleton<IAutoConnectPropertiesProvider, AutoConnectPropertiesProvider>();
					registrar.AppendToSingletonCollection<IVpnAutoConnectDisconnectTrigger, ApplicationStartedTrigger>();
					registrar.AppendToSingletonCollection<IVpnAutoConnectDisconnectTrigger, ResumeFromSleepTrigger>();
					// Created here rather than resolved, so it can be given the hotspot valuable
					// registered above.
					registrar.AppendToSingletonCollection<IVpnAutoConnectDisconnectTrigger>( new SecureUnsafeHotspotsEnabledTrigger { Valuable = secureUnsafeHotspots } );
					// The same two condition types serve both auto-connect and auto-reconnect.
					registrar.AppendToSingletonCollection<IVpnAutoConnectCondition, WasConnectedManualCondition>();
					registrar.AppendToSingletonCollection<IVpnAutoConnectCondition, SecureUnsafeHotspotsCondition>();
					registrar.AppendToSingletonCollection<IVpnAutoReconnectCondition, WasConnectedManualCondition>();
					registrar.AppendToSingletonCollection<IVpnAutoReconnectCondition, SecureUnsafeHotspotsCondition>();
					registrar.AppendToSingletonCollection<IVpnAutoDisconnectCondition, UnsecureSafeHotspotsDisconnectCondition>();
					registrar.AppendContainerScopeService<VpnAutoConnectDisconnectService>();
				} );
			}
		}

		/// <summary>
		/// This module adds no isolated components.
		/// </summary>
		protected override IEnumerable<ICompositionComponent> IsolatedComponents => Enumerable.Empty<ICompositionComponent>();

		private readonly IValueProviderCatalog m_ValueProviderCatalog;
		private readonly IDataContainer m_DataContainer;
	}
}
