using Foundation.Annotations;
using Foundation.Composition;
using Foundation.Tracking;
using App.Common.Sdk.Tracking.Gpr;
using App.Common.Sdk.Tracking.Heap;

namespace App.Common.Sdk.Tracking
{
    /// <summary>
    /// Registers the event tracking every app shares: the tracking core, the Heap and GPR backends,
    /// and the global properties sent with each event. An app adds its storage paths and own
    /// services after calling this.
    /// </summary>
    public abstract class AppTrackingComponentBase : ICompositionComponent
    {
        public virtual void Register(ICompositionRegistrar registrar)
        {
            Check.NotNull(registrar, nameof(registrar));

            registrar.AddComponent<TrackingComponent>();
            registrar.AddComponent<HeapTrackingComponent>();
            registrar.AddComponent<GprTrackingComponent>();

            registrar.RegisterSingleton<IAppBuildProviderFactory, AppBuildProviderFactory>();
            registrar.AppendToSingletonCollection<IContainerScopeService, GlobalPropertiesAppender>();
            registrar.AppendToSingletonCollection<IContainerScopeService, UserTypeGlobalPropertyService>();
            registrar.AppendToSingletonCollection<IContainerScopeService, UcrExperimentsGlobalPropertyAppender>();
        }
    }
}
