using Foundation.Sdk.Presentation.Composition;
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.ViewModels.Commands;
using Foundation.Sdk.Presentation.ViewModels.Navigation.Workflows;
using Suite.Client.Av.Presentation.Workflows.Scan;
using Suite.Client.Presentation.ViewModels;
using Suite.Client.Presentation.ViewModels.Dialogs;
using Suite.Client.Presentation.Workflows;

namespace Suite.Client.Av.Presentation.ViewModels
{
    /// <summary>
    /// Represents a card view model for a scan type.
    /// </summary>
    internal sealed class ScanTypeCardViewModel : ViewModel, IScanTypeCardViewModel
    {
        private readonly IScanSettings scanSettings;
        private readonly IPresentationCommand openCommand;
        private readonly IPresentationCommand infoCommand;

        /// <summary>
        /// Initializes a new instance of the <see cref="ScanTypeCardViewModel"/> class.
        /// </summary>
        /// <param name="scanSettings">Scan settings.</param>
        /// <param name="workflowDataAcceptor">Workflow data acceptor to use when submitting navigation requests.</param>
        /// <param name="messageDialogService">The message dialog service to use when interacting with the user.</param>
        public ScanTypeCardViewModel(
            IScanSettings scanSettings,
            IWorkflowDataAcceptor workflowDataAcceptor,
            IMessageDialogService messageDialogService)
        {
            // ScanType is read from the settings on every access rather than copied here, so later
            // changes to the settings show through; this class raises no change notification for
            // it.
            this.scanSettings = scanSettings;
            // The workflow receives data built from this card, so the card's current ScanType
            // travels with the open request.
            this.openCommand = new AsyncCommand(() => workflowDataAcceptor.SubmitAsync(WorkflowData.From(this)));
            // Each invocation shows the same info dialog, identified by resource keys and tracking
            // keys, with a single close button.
            this.infoCommand = new DelegateCommand(
                () => messageDialogService.ShowDialog(
                    "ScanTypeCardViewModel_InfoDialog_Title",
                    "ScanTypeCardViewModel_InfoDialog_Description",
                    TrackingKeys.Dialogs.OnDemandScanInfo,
                    new CustomDialogButtonParameters("ScanTypeCardViewModel_InfoDialog_CloseButton", TrackingKeys.Dialogs.CloseButton)));
        }

        #region property(ScanType)

        /// <inheritdoc/>
        public Suite.Common.Av.OnDemandScanType ScanType => this.scanSettings.ScanType;

        #endregion
        #region property(OpenCommand)

        /// <inheritdoc/>
        public IPresentationCommand OpenCommand => this.openCommand;

        #endregion
        #region property(InfoCommand)

        /// <inheritdoc/>
        public IPresentationCommand InfoCommand => this.infoCommand;

        #endregion
        
    }
}
