/*
 * Shows the privacy screen as a workflow in the main presentation region, built on the premium
 * workflow base with the region-leasing and auth-state services passed straight through.
 */
using System.Threading.Tasks;
using Foundation.Sdk.Presentation.ViewModels.Navigation;
using Foundation.Sdk.Presentation.ViewModels.Navigation.Workflows;
using Suite.Client.Account;
using Suite.Client.Presentation.ViewModels;
using ExplicitDependency = Foundation.Composition.Lifetimes.ExplicitDependency;

namespace Suite.Client.Presentation.Workflows.Privacy;

internal class PrivacyWorkflow(IRegionLeasing regionLeasing, IAuthStateService authStateService) : PremiumWorkflow(regionLeasing, authStateService), IPrivacyWorkflow
{
    public override Region Region => PresentationRegions.Main;

    protected override Task OnRunAsync(params ExplicitDependency[] dependencies)
    {
        // Any explicit dependencies given to this run are forwarded unchanged to the privacy view
        // model's navigation.
        Navigator.Navigate<IPrivacyViewModel>(dependencies);
        return Task.CompletedTask;
    }
}
