/*
 * Routes the USB feature pages. On run it shows the USB manager page, and each later submission is
 * passed, after the base submit, to a routing method that picks the next page from the sending
 * page and the action. The manager page can open the features or whitelist page, and the features
 * page returns to the manager. The whitelist page returns to the manager or opens the
 * add-to-whitelist page, which returns to the whitelist. Data that is not WorkflowData, and any
 * other sender or action, causes no navigation.
 */
using System;
using System.Threading.Tasks;

using Microsoft.Extensions.Logging;

using Suite.Client.Av.Presentation.ViewModels.Usb;
using Suite.Client.Account;
using Suite.Client.Presentation.Workflows;
using Suite.Client.Presentation;
using Foundation.Annotations;
using Foundation.Sdk.Presentation.ViewModels.Navigation;
using Foundation.Sdk.Presentation.ViewModels.Navigation.Workflows;

namespace Suite.Client.Av.Presentation.Workflows.USB
{
    /// <summary>
    /// workflow for the USB feature
    /// </summary>
    public class USBManagerWorkflow : PremiumWorkflow, IUSBManagerWorkflow
    {
        /// <summary>
        /// The injected logger records trace messages when the workflow starts and on each submit.
        /// </summary>
        private readonly ILogger<USBManagerWorkflow> _logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="USBManagerWorkflow"/> class.
        /// </summary>
        /// <param name="regionLeasing">Region leasing interface</param>
        /// <param name="authStateService">Authentication state</param>
        /// <param name="logger">Logger instance</param>
        public USBManagerWorkflow(
            IRegionLeasing regionLeasing,
            IAuthStateService authStateService,
            ILogger<USBManagerWorkflow> logger)
            : base(regionLeasing, authStateService)
        {
            Check.NotNull(logger, nameof(logger));
            _logger = logger;
        }

        /// <inheritdoc />
        public override Region Region => PresentationRegions.Main;

        /// <inheritdoc />
        protected override Task OnRunAsync(params Foundation.Composition.Lifetimes.ExplicitDependency[] dependencies)
        {
            _logger.LogTrace("WorkflowStarted");
            // The workflow always starts on the manager page.
            Navigator.Navigate<IUsbManagerViewModel>();
            return Task.CompletedTask;
        }

        /// <inheritdoc />
        protected override async Task OnSubmitAsync<TData>(TData data)
        {
            _logger.LogTrace("WorkflowSubmitted");
            // Routing happens only after the base submit completes, and because of
            // ConfigureAwait(false) it may run on a different thread.
            await base.OnSubmitAsync(data).ConfigureAwait(false);
            HandleWorkflowData(data);
        }

        /// <summary>
        /// The four checks are separate if statements, not an else-if chain. Because each one
        /// requires a different sender type, a sender that implements only one of these interfaces
        /// triggers at most one navigation.
        /// </summary>
        private void HandleWorkflowData<TData>(TData data)
        {
            if (data is WorkflowData workflowData && workflowData.Sender is IUsbManagerViewModel)
            {
                // For example, the manager page sending OpenFeaturePage opens the features page,
                // while the same page sending OpenAddWhiteListPage matches nothing and stays put.
                if (workflowData.Action == USBWorkflowActions.OpenFeaturePage)
                {
                    Navigator.Navigate<IUsbFeaturesViewModel>();
                }
                else if (workflowData.Action == USBWorkflowActions.OpenWhiteListPage)
                {
                    Navigator.Navigate<IUsbWhitelistViewModel>();
                }
            }

            // The features page has only one way out, back to the manager page.
            if (data is WorkflowData workflowDataWithAction && 
                workflowDataWithAction.Sender is IUsbFeaturesViewModel && 
                workflowDataWithAction.Action == USBWorkflowActions.OpenUSBScanManagerPage)
            {
                Navigator.Navigate<IUsbManagerViewModel>();
            }

            if (data is WorkflowData workflowDataWithWhitelist && 
                workflowDataWithWhitelist.Sender is IUsbWhitelistViewModel)
            {
                // The whitelist page can go back to the manager or forward to the add-to-whitelist
                // page.
                if (workflowDataWithWhitelist.Action == USBWorkflowActions.OpenUSBScanManagerPage)
                {
                    Navigator.Navigate<IUsbManagerViewModel>();
                }
                else if (workflowDataWithWhitelist.Action == USBWorkflowActions.OpenAddWhiteListPage)
                {
                    Navigator.Navigate<IUsbAddToWhitelistViewModel>();
                }
            }

            // The add-to-whitelist page returns to the whitelist only with OpenWhiteListPage. Any
            // other action from it leaves the current page in place.
            if (data is WorkflowData workflowDataAddToWhitelist && 
                workflowDataAddToWhitelist.Sender is IUsbAddToWhitelistViewModel && 
                workflowDataAddToWhitelist.Action == USBWorkflowActions.OpenWhiteListPage)
            {
                Navigator.Navigate<IUsbWhitelistViewModel>();
            }
        }
    }
}
