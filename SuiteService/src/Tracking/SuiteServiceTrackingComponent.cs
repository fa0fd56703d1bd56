/*
 * Adds the suite service's tracking pieces to the composition container on top of what the base
 * component registers. These are storage path providers for three kinds of event records, the
 * installer events tracker, and three container scope services. It also registers a plugin catalog
 * of settings report appenders, and one PluginRegistrar service is tied to the
 * ApplicationUpdateSettingsReportAppender.
 */
using App.Common.Sdk.Tracking;
using App.Common.Sdk.Tracking.Gpr;
using App.Common.Sdk.Tracking.Heap;
using Foundation.Annotations;
using Foundation.Composition;
using Foundation.Composition.Extensibility;

namespace Suite.Service.Tracking
{
    internal sealed class SuiteServiceTrackingComponent : AppTrackingComponentBase
    {
        public override void Register([NotNull] ICompositionRegistrar registrar)
        {
            Check.NotNull(registrar, "registrar");

            base.Register(registrar);

            registrar.AddComponent<Suite.Common.AuraPlatform.Events.PlatformEventTrackingComponent>();

            registrar.RegisterSingleton<IGprEventRecordStoragePathProvider, Gpr.GprEventRecordStoragePathProvider>();
            // As a singleton, the heap provider builds its fixed file path only once.
            registrar.RegisterSingleton<IHeapEventRecordStoragePathProvider, Heap.HeapEventRecordStoragePathProvider>();
            registrar.RegisterSingleton<Common.AuraPlatform.Events.IPlatformEventRecordStoragePathProvider, AuraPlatform.PlatformEventRecordStoragePathProvider>();

            registrar.RegisterSingleton<IInstallerEventsTracker, InstallerEventsTracker>();
            registrar.AppendToSingletonCollection<IContainerScopeService, Lifecycle.AppStartTrackingService>();
            registrar.AppendToSingletonCollection<IContainerScopeService, InstallerTrackingService>();
            registrar.AppendToSingletonCollection<IContainerScopeService, ExperimentsGlobalPropertyAppender>();

            // AppStartTrackingService reads this catalog's Plugins when it builds the app_start
            // event's settings.
            registrar.RegisterPluginCatalog<ISettingsReportAppender>();
            registrar.RegisterSingleton<ApplicationUpdateSettingsReportAppender>();
            registrar.AppendContainerScopeService<PluginRegistrar<ISettingsReportAppender, ApplicationUpdateSettingsReportAppender>>();
        }
    }
}
