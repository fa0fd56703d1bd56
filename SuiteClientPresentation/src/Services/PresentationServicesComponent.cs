/*
 * Sets up the presentation layer's composition. Five services are appended to the singleton
 * IContainerScopeService collection, and plugin catalogs are registered for eight kinds of
 * view-model factory. Container-scope services such as GenericTrayButtonAppender add their
 * factories into these catalogs through IPluginRegister.
 */
using Foundation.Composition;
using Foundation.Composition.Extensibility;
using Foundation.Composition.Lifetimes;
using Suite.Client.Presentation.ViewModels;
using Suite.Client.Presentation.ViewModels.Menu;
using Foundation.Annotations;

namespace Suite.Client.Presentation.Services
{
  internal sealed class PresentationServicesComponent : ICompositionComponent
  {
    public void Register(ICompositionRegistrar registrar)
    {
      Check.NotNull(registrar, nameof(registrar));

      // All five services are appended with the same flag arguments, so they share one
      // registration style within the scope collection.
      registrar.AppendToSingletonCollection<IContainerScopeService, GenericMenuButtonAppender>(false, true);
      registrar.AppendToSingletonCollection<IContainerScopeService, GenericTrayButtonAppender>(false, true);
      
      registrar.AppendToSingletonCollection<IContainerScopeService, GenericDebugItemsAppender>(false, true);
      registrar.AppendToSingletonCollection<IContainerScopeService, AuthStateWatcher>(false, true);
      registrar.AppendToSingletonCollection<IContainerScopeService, SystemNotificationsService>(false, true);
      
      // Each catalog is keyed by its factory type. The ITrayButtonViewModel catalog has the same
      // factory type as the register that GenericTrayButtonAppender depends on.
      registrar.RegisterPluginCatalog<IFactory<IMenuButtonViewModel>>();
      registrar.RegisterPluginCatalog<IFactory<ITrayButtonViewModel>>();
      registrar.RegisterPluginCatalog<IFactory<IDashboardCardViewModel>>();
      registrar.RegisterPluginCatalog<IFactory<IDashboardStateViewModel>>();
      registrar.RegisterPluginCatalog<IFactory<IDashboardBannerViewModel>>();
      registrar.RegisterPluginCatalog<IFactory<ITrayStateViewModel>>();
      registrar.RegisterPluginCatalog<IFactory<IDebugItemViewModel>>();
      registrar.RegisterPluginCatalog<IFactory<IOnboardingItemViewModel>>();
    }
  }
}
