/*
 * Runs the VPN section of the main region as a premium workflow. Starting it opens the details
 * view and passes along any explicit dependencies. Submitted data then drives further navigation.
 * Actions sent by the details view open either the session history or the locations view.
 * Submitted location data returns to the details view and is handed to the acceptor together with
 * this workflow.
 */
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Composition.Lifetimes;
using Foundation.Sdk.Presentation.Threading;
using Foundation.Sdk.Presentation.ViewModels.Navigation;
using Foundation.Sdk.Presentation.ViewModels.Navigation.Workflows;
using Suite.Client.Account;
using Suite.Client.Presentation;
using Suite.Client.Presentation.Workflows;
using Suite.Client.Vpn.Presentation.ViewModels;

namespace Suite.Client.Vpn.Presentation.Workflows
{
    internal sealed class VpnWorkflow : 
        PremiumWorkflow,
        IVpnWorkflow
    {
        private readonly IUIThreadScheduler m_mainThreadScheduler;
        private readonly VpnLocationDataAcceptor m_dataAcceptor;

        public VpnWorkflow(
            IRegionLeasing regionLeasing,
            IAuthStateService authStateService,
            IUIThreadScheduler mainThreadScheduler,
            VpnLocationDataAcceptor dataAcceptor)
            : base (regionLeasing, authStateService)
        {
            Check.NotNull(mainThreadScheduler, nameof(mainThreadScheduler));
            Check.NotNull(dataAcceptor, nameof(dataAcceptor));

            m_mainThreadScheduler = mainThreadScheduler;
            m_dataAcceptor = dataAcceptor;
        }

        public override Region Region => PresentationRegions.Main;

        protected override Task OnRunAsync(params ExplicitDependency[] dependencies)
        {
            // Navigation happens synchronously, so a completed task is returned.
            Navigator.Navigate<IVpnDetailsViewModel>(dependencies); 
            return Task.CompletedTask;
        }

        protected override async Task OnSubmitAsync<TData>(TData data)
        {
            // Base handling finishes first. Because of ConfigureAwait(false), the rest may run off
            // the UI thread, which is why each navigation below goes through the scheduler.
            await base.OnSubmitAsync(data).ConfigureAwait(false);

            // Only WorkflowData whose sender is the details view model is routed by action. Other
            // actions from that sender fall through and do nothing.
            if (data is WorkflowData workflowData && 
                workflowData.Sender is IVpnDetailsViewModel)
            {
                if (workflowData.Action == VpnWorkflowActions.Network)
                {
                    m_mainThreadScheduler.Invoke(() => Navigator.Navigate<IVpnSessionsHistoryViewModel>());
                }
                else if (workflowData.Action == VpnWorkflowActions.Locations)
                {
                    m_mainThreadScheduler.Invoke(() => Navigator.Navigate<IVpnLocationsViewModel>());
                }
            }
            else if (data is VpnLocationData vpnLocationData)
            {
                // Navigation to the details view is scheduled before the acceptor is awaited, so
                // the acceptor runs with the details view already requested.
                m_mainThreadScheduler.Invoke(() => Navigator.Navigate<IVpnDetailsViewModel>());
                await m_dataAcceptor.AcceptAsync(vpnLocationData, this).ConfigureAwait(false);
            }
        }
    }
}
