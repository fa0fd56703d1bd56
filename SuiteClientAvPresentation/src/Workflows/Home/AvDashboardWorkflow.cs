/*
 * Hosts the antivirus dashboard in the main region as a premium workflow and switches views
 * according to which view model submitted data. Running the workflow navigates to the dashboard.
 * After the base submit handling, the expiration and paywall views lead back to the dashboard. The
 * dashboard leads to the paywall on subscription expiry and to the expiration view for any other
 * action. Submissions from other senders, or data that is not WorkflowData, cause no navigation
 * here.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Composition.Lifetimes;
using Foundation.Sdk.Presentation.ViewModels.Navigation;
using Foundation.Sdk.Presentation.ViewModels.Navigation.Workflows;
using Suite.Client.Account;
using Suite.Client.Av.Presentation.ViewModels;
using Suite.Client.Av.Presentation.ViewModels.Paywall;
using Suite.Client.Av.Presentation.Workflows.Main;
using Suite.Client.Presentation;
using Suite.Client.Presentation.Workflows;

namespace Suite.Client.Av.Presentation.Workflows.Home
{
    /// <summary>
    /// Represents dashboard workflow
    /// </summary>
    public class AvDashboardWorkflow : PremiumWorkflow, IAvDashboardWorkflow
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AvDashboardWorkflow"/>
        /// </summary>
        /// <param name="regionLeasing">The region leasing</param>
        /// <param name="authStateService">The authentication state service</param>
        public AvDashboardWorkflow(IRegionLeasing regionLeasing, IAuthStateService authStateService) : base(regionLeasing, authStateService)
        {
        }

        /// <summary>
        /// Gets the main region to host dashboard
        /// </summary>
        public override Region Region => PresentationRegions.Main;

        /// <inheritdoc/>
        protected override Task OnRunAsync(params ExplicitDependency[] dependencies)
        {
            // Dependencies given to the run are forwarded to the dashboard view model.
            Navigator.Navigate<IAvDashboardViewModel>(dependencies);
            return Task.CompletedTask;
        }

        /// <inheritdoc/>
        protected override async Task OnSubmitAsync<TData>(TData data)
        {
            // Base handling completes before any of the navigation below.
            await base.OnSubmitAsync(data).ConfigureAwait(false);

            if (data is WorkflowData { Sender: IExpirationViewModel })
            {
                Navigator.Navigate<IAvDashboardViewModel>();
            }
            else if (data is WorkflowData { Sender: IAvDashboardViewModel } dashboardData)
            {
                // The early return skips the paywall check below, which could not match a
                // dashboard sender anyway.
                if (dashboardData.Action == AntivirusWorkflowActions.SubscriptionExpired)
                {
                    Navigator.Navigate<IAvPaywallViewModel>();
                    return;
                }
                
                // Every other action submitted by the dashboard leads to the expiration view.
                Navigator.Navigate<IExpirationViewModel>();
            }

            // This is a separate if rather than an else-if, but it matches only paywall senders,
            // so at most one branch navigates.
            if (data is WorkflowData { Sender: IAvPaywallViewModel })
            {
                Navigator.Navigate<IAvDashboardViewModel>();
            }
        }
    }
}
