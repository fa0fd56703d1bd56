/*
 * Registers the component factory and the catalog as singletons. The catalog depends on the
 * factory, and resolving the catalog builds and plans the whole selection tree.
 */
using Foundation.Annotations;
using Foundation.Composition;

namespace Foundation.Installer.Bootstrapper.Components
{
    internal sealed class SelectableComponentsComponent : ICompositionComponent
    {
        public void Register([NotNull] ICompositionRegistrar registrar)
        {
            Check.NotNull(registrar, nameof(registrar));

            registrar.RegisterSingleton<SelectableComponentFactory>();
            registrar.RegisterSingleton<ISelectableComponentsCatalog, SelectableComponentsCatalog>();
        }
    }
}
