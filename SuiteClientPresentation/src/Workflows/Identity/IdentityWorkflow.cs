/*
 * Drives the identity screens in the Main region. Running it opens the identity view, and each
 * submit switches between the identity and activation views depending on which view model sent the
 * data.
 */
using System;
using System.Threading.Tasks;
using Foundation.Composition.Extensibility;
using Foundation.Composition.Lifetimes;
using Foundation.Sdk.Presentation.ViewModels.Navigation;
using Foundation.Sdk.Presentation.ViewModels.Navigation.Workflows;
using Suite.Client.Account;
using Suite.Client.Presentation.ViewModels;


namespace Suite.Client.Presentation.Workflows.Identity
{
    internal sealed class IdentityWorkflow : PremiumWorkflow, IIdentityWorkflow
    {
        public IdentityWorkflow(IRegionLeasing regionLeasing, IAuthStateService authStateService) : base(regionLeasing,
            authStateService)
        {
        }

        public override Region Region => PresentationRegions.Main;

        protected override Task OnRunAsync(params ExplicitDependency[] dependencies)
        {
            Navigator.Navigate<IIdentityViewModel>(dependencies);
            return Task.CompletedTask;
        }

        protected override async Task OnSubmitAsync<TData>(TData data)
        {
            // The base submit handling finishes before any navigation happens here.
            await base.OnSubmitAsync(data);

            // Data that is not WorkflowData, or that comes from another sender, causes no
            // navigation. These later navigations pass no explicit dependencies.
            if (data is WorkflowData workflowData && workflowData.Sender is IIdentityViewModel)
            {
                Navigator.Navigate<IIdentityActivationViewModel>();
            }
            else if (data is WorkflowData deactivationData && deactivationData.Sender is IIdentityActivationViewModel)
            {
                Navigator.Navigate<IIdentityViewModel>();
            }
        }
    }
}
