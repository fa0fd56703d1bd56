/*
 * Registers the presentation resource factory and the resource-change notifier, both as
 * singletons.
 */
using Foundation.Annotations;
using Foundation.Composition;
using Foundation.Sdk.Composition.Resources;

namespace Foundation.Sdk.Presentation.Resources
{
    internal sealed class PresentationResourcesComponent : ICompositionComponent
    {
        public void Register(ICompositionRegistrar registrar)
        {
            Check.NotNull(registrar, nameof(registrar));
            registrar.RegisterSingleton<IModuleResourceFactory, PresentationModuleResourceFactory>();
            registrar.RegisterSingleton<INotifyApplicationResourcesChanged, NotifyApplicationResourcesChanged>();
        }
    }
}
