/*
 * Opens the profile screen in the main region, using the same premium workflow base as the privacy
 * and settings workflows and passing its two services directly to that base.
 */
using System.CodeDom.Compiler;
using System.Threading.Tasks;
using Foundation.Common;
using Foundation.Composition.Lifetimes;
using Foundation.Sdk.Presentation;
using Foundation.Sdk.Presentation.ViewModels.Navigation;
using Foundation.Sdk.Presentation.ViewModels.Navigation.Workflows;
using Suite.Client.Account;
using Suite.Client.Presentation.ViewModels;

namespace Suite.Client.Presentation.Workflows.Profile;

internal sealed class ProfileWorkflow(IRegionLeasing regionLeasing, IAuthStateService authStateService) : PremiumWorkflow(regionLeasing, authStateService), IProfileWorkflow
{
    public override Region Region => PresentationRegions.Main;

    protected override Task OnRunAsync(params ExplicitDependency[] dependencies)
    {
        // The navigate call is not awaited; the completed task returned below ends the run once
        // navigation has been requested.
        Navigator.Navigate<IProfileViewModel>(dependencies);
        return Task.CompletedTask;
    }
}
