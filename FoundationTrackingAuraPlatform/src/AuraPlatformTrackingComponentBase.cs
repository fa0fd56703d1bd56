using Foundation.Annotations;
using Foundation.Composition;
using Foundation.Composition.Extensibility;
using Foundation.Tracking.AuraPlatform.Abstraction;
using Foundation.Tracking.AuraPlatform.Internal;

namespace Foundation.Tracking.AuraPlatform
{
    /// <summary>
    /// Registers the platform event tracker with its general plugin, record tracker and backend
    /// API. A derived component registers the storage (<see cref="IPlatformEventRecordStorage"/>),
    /// the device name, the API address (<see cref="IPlatformEventApiUrlsSource"/>) and the HTTP
    /// handler factory.
    /// </summary>
    public abstract class AuraPlatformTrackingComponentBase : ICompositionComponent
    {
        public virtual void Register(ICompositionRegistrar registrar)
        {
            Check.NotNull(registrar, nameof(registrar));

            registrar.RegisterSingleton<IPlatformEventBackendApi, PlatformEventBackendApi>();
            registrar.RegisterSingleton<IPlatformEventRecordTracker, PlatformEventRecordTracker>();
            registrar.RegisterSingleton<IPlatformEventRecordGeneralFactory, PlatformEventRecordGeneralFactory>();

            registrar.RegisterPluginCatalog<IPlatformEventTrackerPlugin>();
            registrar.RegisterSingleton<PlatformEventTrackerGeneralPlugin>();
            registrar.AppendContainerScopeService<PluginRegistrar<IPlatformEventTrackerPlugin, PlatformEventTrackerGeneralPlugin>>();

            registrar.AppendToSingletonCollection<IFlushableEventTracker, PlatformEventTracker>();
        }
    }
}
