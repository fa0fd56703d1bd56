/*
 * Starts the dashboard flow in the Main region, passing the region leasing and auth state service
 * to the PremiumWorkflow base it builds on. Although the class is the dashboard workflow, running
 * it navigates to the paywall view model.
 */
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Rpc.Client;
using Foundation.Composition.Lifetimes;
using Foundation.Sdk.Presentation.Extensions;
using Foundation.Sdk.Presentation.ViewModels.Navigation;
using Foundation.Sdk.Presentation.ViewModels.Navigation.Workflows;
using Suite.Client.Account;
using Suite.Client.Presentation.ViewModels;

namespace Suite.Client.Presentation.Workflows.Dashboard
{
    internal sealed class DashboardWorkflow : PremiumWorkflow, IDashboardWorkflow
    {
        public DashboardWorkflow(IRegionLeasing regionLeasing, IAuthStateService authStateService) : base(regionLeasing,
            authStateService)
        {
        }

        public override Region Region => PresentationRegions.Main;

        protected override Task OnRunAsync(params ExplicitDependency[] dependencies)
        {
            // The caller's explicit dependencies are passed through unchanged, and the task
            // completes at once.
            Navigator.Navigate<IPaywallViewModel>(dependencies);
            return Task.CompletedTask;
        }
    }
}
