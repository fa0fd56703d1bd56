/*
 * Supplies a tray button for an ongoing scan. Its description is built from the current scan
 * reason and from whether the scan state is Scanning. Its command brings the main window forward
 * and then starts an antivirus workflow unless one is already running. ProvideSubscriptions pairs
 * ScanState and Reason with Description. Five injected services are kept in fields, because the
 * description getter and the command both read them after construction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Calvotor.Abstractions.OnDemandScan;
using Foundation.Annotations;
using Foundation.Composition.Lifetimes;
using Foundation.Sdk.Composition;
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.ViewModels.Commands;
using Foundation.Sdk.Presentation.Window;
using Suite.Client.Av;
using Suite.Client.Av.Presentation.Workflows.Main;
using Suite.Client.Presentation.ViewModels;
using Suite.Client.Presentation.Workflows;

namespace Suite.Client.Av.Presentation.ViewModels.Tray
{
    internal class AvScanProgressTrayButtonViewModel : ViewModel, IAvScanProgressTrayButtonViewModel
    {
        private readonly IAntivirusStatusInfo antivirusStatusInfo;
        private readonly ICurrentScanData currentScanData;
        private readonly IMainWindowControls mainWindowControls;
        private readonly IWorkflowManager workflowManager;
        private readonly IFactory<IAntivirusWorkflow> antivirusWorkflowFactory;

        public int Order
        {
            get { return 12; }
        }

        public string IconKey
        {
            get { return "spinner-solid spin"; }
        }

        public string Description
        {
            // The flag is true only when ScanState equals AvOnDemandScanState.Scanning, and any
            // other state gives false; the getter reads both sources on each access.
            get { return ScanStatusMessageHelper.GetMessage(currentScanData.Reason, antivirusStatusInfo.ScanState.Equals(AvOnDemandScanState.Scanning)); }
        }

        public IPresentationCommand Command { get; }

        public AvScanProgressTrayButtonViewModel(IAntivirusStatusInfo antivirusStatusInfo, ICurrentScanData currentScanData, IMainWindowControls mainWindowControls,
            IWorkflowManager workflowManager, IFactory<IAntivirusWorkflow> antivirusWorkflowFactory)
        {
            Check.NotNull(antivirusStatusInfo, nameof(antivirusStatusInfo));
            Check.NotNull(currentScanData, nameof(currentScanData));
            Check.NotNull(mainWindowControls, nameof(mainWindowControls));
            Check.NotNull(workflowManager, nameof(workflowManager));
            Check.NotNull(antivirusWorkflowFactory, nameof(antivirusWorkflowFactory));

            this.antivirusStatusInfo = antivirusStatusInfo;
            this.currentScanData = currentScanData;
            this.mainWindowControls = mainWindowControls;
            this.workflowManager = workflowManager;
            this.antivirusWorkflowFactory = antivirusWorkflowFactory;

            // The second delegate always returns true and is passed beside the action, so any
            // behaviour that depends on it is fixed for every call.
            Command = new AsyncCommand(AcceptStatusAsync, () => true);
        }

        protected override IEnumerable<IDisposable> ProvideSubscriptions()
        {
            // Both sources are bound to Description because its getter reads both. Without either
            // line, a change to that value would not be tied to the text.
            yield return Bind(() => antivirusStatusInfo.ScanState, () => Description);
            yield return Bind(() => currentScanData.Reason, () => Description);
        }

        private async Task AcceptStatusAsync()
        {
            // The window is shown before the workflow check, so it comes forward even when no new
            // workflow is started.
            mainWindowControls.ShowAndActivate();

            // A new transient workflow is created only when no current workflow is an
            // IAntivirusWorkflow, so repeated clicks do not start a second one.
            if (!workflowManager.CurrentWorkflows.Any(x => x is IAntivirusWorkflow))
            {
                await workflowManager.RunAsync(antivirusWorkflowFactory.CreateTransient(), WorkflowRunOptions.None).ConfigureAwait(false);
            }
        }
    }
}
