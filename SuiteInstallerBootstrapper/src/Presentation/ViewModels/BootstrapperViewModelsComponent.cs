/*
 * When this view-model component is registered, it registers Enablements as a singleton with the
 * composition registrar it is given.
 */
using Foundation.Composition;
using Foundation.Sdk.Presentation.Composition;
using Suite.Installer.Bootstrapper.Presentation.ViewModels.Implementation;

namespace Suite.Installer.Bootstrapper.Presentation.ViewModels;

internal sealed class BootstrapperViewModelsComponent : ViewModelsComponent
{
    protected override void OnRegister(ICompositionRegistrar registrar) =>
        CompositionRegistrarExtensions.RegisterSingleton<Enablements>(registrar, false);

}
