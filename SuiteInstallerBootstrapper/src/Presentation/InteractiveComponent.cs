/*
 * Registers the interactive installer's services with the composition registrar: the application
 * as one singleton behind both IApplication and IApplicationControls, plus the workflow, tracking
 * definition, header options and dialogs.
 */
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Composition;
using Foundation.Installer.Bootstrapper.Presentation.Dialogs;
using Foundation.Sdk;
using Foundation.Sdk.Presentation;
using Suite.Installer.Bootstrapper.Presentation.Tracking;
using Suite.Installer.Bootstrapper.Presentation.Workflows;

namespace Suite.Installer.Bootstrapper.Presentation;

internal sealed class InteractiveComponent : ICompositionComponent
{
    public void Register(ICompositionRegistrar registrar)
    {
        Check.NotNull(registrar, nameof(registrar));

        registrar.RegisterSingleton<IApplication, IApplicationControls, SuiteInstallerInteractiveApplication>(false);
        // Transient, so every resolution gets a fresh workflow, unlike the singletons around it.
        registrar.RegisterTransient<InstallationWorkflow>();

        registrar.AppendContainerScopeService<SuiteInstallerTrackingDefinition>();
        registrar.RegisterSingleton<HeaderOptions>();
        registrar.RegisterSingleton<IWellKnownDialogs, WellKnownDialogs>(true);
    }
}
