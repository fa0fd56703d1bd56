/*
 * A composition component that adds the view model reporting service to the container scope
 * service collection and registers tracking singletons for definition registration, lookup and
 * view action events.
 */
using Foundation.Annotations;
using Foundation.Composition;
using Foundation.Sdk.Presentation.ViewModels.Tracking.Internal;

namespace Foundation.Sdk.Presentation.ViewModels.Tracking
{
    public sealed class ViewModelTrackingComponent : ICompositionComponent
    {
        #region Public Methods

        public void Register(ICompositionRegistrar registrar)
        {
            Check.NotNull(registrar, nameof(registrar));

            registrar.AppendToSingletonCollection<IContainerScopeService, ViewModelReportingService>();
            // A single implementation type is registered under both the registrar and catalog
            // interfaces; an earlier registration of either cannot be overridden.
            registrar.RegisterSingleton<IViewModelTrackingDefinitionRegistrar, IViewModelTrackingDefinitionCatalog, ViewModelTrackingDefinitionRegistrar>(canOverrideRegistration: false);
            registrar.RegisterSingleton<IViewActionEventTracker, ViewActionEventTracker>(canOverrideRegistration: false);
        }

        #endregion
    }
}
