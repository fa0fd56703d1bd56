/*
 * Shows the settings screen: the workflow claims the main region and, when run, navigates to the
 * settings view model with the caller's explicit dependencies.
 */
using System.CodeDom.Compiler;
using System.Threading.Tasks;
using Foundation.Composition.Lifetimes;
using Foundation.Sdk.Presentation.ViewModels.Navigation;
using Foundation.Sdk.Presentation.ViewModels.Navigation.Workflows;
using Suite.Client.Account;
using Suite.Client.Presentation.ViewModels;

namespace Suite.Client.Presentation.Workflows.Settings;

internal sealed class SettingsWorkflow(IRegionLeasing regionLeasing, IAuthStateService authStateService) : PremiumWorkflow(regionLeasing, authStateService), ISettingsWorkflow
{
    /// <summary>
    /// Every run targets the main region, the same region used by the profile and privacy
    /// workflows.
    /// </summary>
    public override Region Region => PresentationRegions.Main;

    protected override Task OnRunAsync(params ExplicitDependency[] dependencies)
    {
        Navigator.Navigate<ISettingsViewModel>(dependencies);
        return Task.CompletedTask;
    }
}
