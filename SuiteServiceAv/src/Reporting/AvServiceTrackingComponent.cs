/*
 * Wires the antivirus reporting and tracking services into the composition container. Register
 * adds four reporting services to the shared IContainerScopeService collection. It registers the
 * settings-report appender and the platform event tracker plugin as concrete singletons, then
 * exposes each one through a PluginRegistrar container-scope service keyed by that same concrete
 * type. It also binds interfaces to implementations for platform event records, feedback reporting
 * and the S3 API.
 */
using Foundation.Annotations;
using Foundation.Composition;
using Foundation.Composition.Extensibility;
using Foundation.Tracking.AuraPlatform.Abstraction;
using Suite.Service.Tracking;
using Suite.Service.Av.AuraPlatform.Events;
using Suite.Service.Av.Reporting.Feedback;
using Suite.Service.Av.Reporting.Scan;
using Suite.Service.Av.Reporting.Settings;
using Suite.Service.Av.Reporting.Threat;
using Suite.Service.Av.Reporting.UpdateDatabase;

namespace Suite.Service.Av.Reporting
{
	internal sealed class AvServiceTrackingComponent : ICompositionComponent
	{
		public AvServiceTrackingComponent()
		{
			j3AmrhgkCleVTGdEwA.TKW1L3mlUyvXmg29jA.FDNFEPJLEIOMOMJJOJPJDGMKEKAJIFHHIHNN();
		}

		public void Register(ICompositionRegistrar registrar)
		{
			Check.NotNull(registrar, SG9KiyIbtdgGDf12qr.z2jc63fLkugS1X8Q9N.tE1kD1vbB(1986527132 ^ 373938359 ^ 1613637041));
			// Appending rather than registering lets many services share the
			// IContainerScopeService contract, each one becoming a separate entry in that
			// collection.
			registrar.AppendToSingletonCollection<IContainerScopeService, ScanEventsReportingService>();
			registrar.AppendToSingletonCollection<IContainerScopeService, UpdateDatabaseReportingService>();
			registrar.AppendToSingletonCollection<IContainerScopeService, QuarantineReportingService>();
			registrar.RegisterSingleton<AvSettingsReportAppender>();
			// The plugin registrar names AvSettingsReportAppender directly, so it is paired with
			// the concrete singleton registered on the line above.
			registrar.AppendContainerScopeService<PluginRegistrar<ISettingsReportAppender, AvSettingsReportAppender>>();
			registrar.AppendToSingletonCollection<IContainerScopeService, ScanEventsPlatformReportingService>();
			registrar.RegisterSingleton<IPlatformEventRecordFactory, AvPlatformEventRecordFactory>();
			registrar.RegisterSingleton<AvPlatformEventTrackerPlugin>();
			// This follows the same pairing as the settings appender: the concrete plugin
			// singleton first, then its PluginRegistrar under IPlatformEventTrackerPlugin.
			registrar.AppendContainerScopeService<PluginRegistrar<IPlatformEventTrackerPlugin, AvPlatformEventTrackerPlugin>>();
			registrar.RegisterSingleton<IFeedbackReportingService, FeedbackReportingService>();
			registrar.RegisterSingleton<IAmazonS3Api, AmazonS3Api>();
		}
	}
}
