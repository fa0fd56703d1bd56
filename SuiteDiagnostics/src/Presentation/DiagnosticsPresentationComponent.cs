/*
 * Registers the navigation service as one shared instance behind INavigationService, then lets the
 * base component run its own registrations.
 */
using Foundation.Composition;
using Foundation.Sdk.Presentation.Composition;

namespace Suite.Diagnostics.Presentation;

/// <summary>
/// Diagnostics Presentation Component
/// </summary>
public sealed class DiagnosticsPresentationComponent : ViewModelsComponent
{
    protected override void OnRegister(ICompositionRegistrar registrar)
    {
        registrar.RegisterSingleton<INavigationService, NavigationService>(false);

        base.OnRegister(registrar);
    }
}
