/*
 * Wires the AV service into the composition container when Register is called. Interfaces are
 * bound to singleton implementations, classes are appended as container-scope services, event
 * sources are added to singleton collections, and child components are added. The engine updater
 * controls are wrapped by AvUpdateGuard. Several classes are registered more than one way, such as
 * both an interface singleton and a container-scope service.
 */
using Calvotor.Abstractions.OnDemandScan;
using Calvotor.Wsc;

using Foundation.Annotations;
using Foundation.Composition;

using Suite.Service.Av.Activity;
using Suite.Service.Av.History;
using Suite.Service.Av.Reporting;
using Suite.Service.Av.Settings;

namespace Suite.Service.Av.Internal
{
	internal sealed class AvServiceComponent : ICompositionComponent
	{
		public void Register( ICompositionRegistrar registrar )
		{
			Check.NotNull( registrar, nameof( registrar ) );

			// Fully qualified because the file imports no Foundation.Common.IO namespace.
			registrar.RegisterSingleton<Foundation.Common.IO.ILongPathHelper, Foundation.Common.IO.LongPathHelper>();

			registrar.RegisterSingleton<IScanScheduler, ScanScheduler>();
			registrar.RegisterSingleton<IDrivePathsProvider, DrivePathsProvider>();
			registrar.RegisterSingleton<IScanControls, ScanControls>();
			registrar.RegisterSingleton<IAvSettingsService, AvSettingsService>();
			registrar.RegisterSingleton<ICurrentScanInfoService, CurrentScanInfoService>();
			registrar.AppendContainerScopeService<CurrentScanInfoService>();
			registrar.AppendContainerScopeService<CurrentScanInfoLoggingService>();
			// OnDemandScanEvents is registered three ways. It is the singleton for
			// IOnDemandScanMetadataInternal, with IOnDemandScanMetadata passed as an extra type.
			// It is also a container-scope service and a member of the IScanEvents collection.
			registrar.RegisterSingleton<IOnDemandScanMetadataInternal, OnDemandScanEvents>( typeof( IOnDemandScanMetadata ) );
			registrar.AppendContainerScopeService<OnDemandScanEvents>();
			registrar.AppendToSingletonCollection<IScanEvents, OnDemandScanEvents>();
			registrar.AppendToSingletonCollection<IScanEvents, OnAccessScanEvents>();
			registrar.AppendContainerScopeService<OnAccessScanEvents>();
			// Separate from the IScanEvents collection appended above, ScanEvents is the single
			// registration for IScanEvents itself.
			registrar.RegisterSingleton<IScanEvents, ScanEvents>();
			registrar.RegisterSingleton<IScanContext, ScanContext>();
			registrar.RegisterSingleton<IQuarantine, Quarantine>();
			registrar.RegisterSingleton<IWhitelist, Whitelist>();
			registrar.RegisterSingleton<IUsbManager, UsbManager>();
			registrar.RegisterSingleton<IPeriodicScanSettings, PeriodicScanSettings>();
			registrar.RegisterSingleton<IAvDriversStatesInfo, AvDriversStatesInfo>();
			registrar.RegisterSingleton<IAvEngineInfoProvider, AvEngineInfoProvider>();
			registrar.AppendContainerScopeService<AuthStateToScanStateSynchronizer>();
			registrar.RegisterSingleton<IScanHistorian, ScanHistorian>();
			registrar.AppendContainerScopeService<ScanHistorian>();
			registrar.RegisterSingleton<IScanHistoryPersisterFactory, ScanHistoryPersisterFactory>();
			registrar.AppendContainerScopeService<WscIntegrationActionHandler>();

			registrar.AddComponent<AvServiceTrackingComponent>();

			// Two classes named WscComponent are added, so both are written with their full
			// namespace, and global:: makes the first one resolve from the root namespace.
			registrar.AddComponent<global::Calvotor.Wsc.WscComponent>();
			registrar.AddComponent<Suite.Service.Av.Wsc.WscComponent>();
			registrar.AppendContainerScopeService<PeriodicUpdateService>();
			registrar.AppendContainerScopeService<InitialUpdateService>();
			registrar.AppendContainerScopeService<EmbeddedWhitelistControlsService>();

			// AvUpdateGuard receives the previously registered IEngineUpdaterControls as its
			// decoratee, so update calls pass through its feature check first.
			registrar.RegisterSingletonDecorator<global::Calvotor.Abstractions.Update.IEngineUpdaterControls, AvUpdateGuard>();

			registrar.AddComponent<ActivityComponent>();
		}
	}
}
