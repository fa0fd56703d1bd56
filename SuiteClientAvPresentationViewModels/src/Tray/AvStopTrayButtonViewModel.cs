/*
 * Provides the tray entry that stops a running on-demand antivirus scan after asking the user to
 * confirm. Executing its command brings the main window forward, then shows a three-button stop
 * dialog. While the dialog is open, changes to scan state or engine state are watched. If either
 * shows that a scan is no longer running on an initialized engine, the dialog's cancellation token
 * is cancelled. A scan stop with the UI reason is requested only when the dialog returns true.
 */
namespace Suite.Client.Av.Presentation.ViewModels.Tray
{
    using System.Threading;
    using System.Threading.Tasks;

    using Foundation.Annotations;
    using Foundation.Common;
    using Foundation.Sdk.Presentation.ViewModels;
    using Foundation.Sdk.Presentation.ViewModels.Commands;
    using Foundation.Sdk.Presentation.ViewModels.Tracking;
    using Foundation.Sdk.Presentation.Window;

    using Suite.Client.Presentation.ViewModels.Dialogs;

    using Strings = Suite.Client.Av.Strings;

    /// <summary>
    /// Tray item with sort key 16, caption from the localized strings and one asynchronous command
    /// created once in the constructor.
    /// </summary>
    internal class AvStopTrayButtonViewModel : ViewModel, IAvStopTrayButtonViewModel
    {
        /// <summary>
        /// Tracking keys attached to the dialog's second and third buttons; the first button is
        /// tracked by its own caption string instead.
        /// </summary>
        private const string ReliableButtonKey = "ReliableButton";
        private const string CancelButtonKey = "CancelButton";

        private readonly IMainWindowControls _mainWindowControls;
        private readonly IScanControls _scanControls;
        private readonly Suite.Client.Presentation.ViewModels.Dialogs.IMessageDialogService _messageDialogService;
        private readonly IAntivirusStatusInfo _statusInfo;
        private readonly IPresentationCommand _command;

        public AvStopTrayButtonViewModel(
            IMainWindowControls mainWindowControls,
            IScanControls scanControls,
            Suite.Client.Presentation.ViewModels.Dialogs.IMessageDialogService messageDialogService,
            IAntivirusStatusInfo statusInfo)
        {
            Check.NotNull(scanControls, nameof(scanControls));
            Check.NotNull(messageDialogService, nameof(messageDialogService));
            Check.NotNull(statusInfo, nameof(statusInfo));
            Check.NotNull(mainWindowControls, nameof(mainWindowControls));

            _mainWindowControls = mainWindowControls;
            _scanControls = scanControls;
            _messageDialogService = messageDialogService;
            _statusInfo = statusInfo;

            // A single command instance wraps StopScanAsync, so every execution from the tray runs
            // the same confirm-then-stop flow.
            _command = new AsyncCommand(this.StopScanAsync);
        }

        public int Order => 16;

        public string IconKey => string.Empty;

        public string Description => Strings.Tray_StopScan_Caption;

        public IPresentationCommand Command => _command;

        /// <summary>
        /// Runs the confirmation dialog and requests the stop only when it returns true; the token
        /// source and both bindings live only for this call.
        /// </summary>
        private async Task StopScanAsync()
        {
            // The main window is shown and activated before the dialog appears.
            this._mainWindowControls.ShowAndActivate();

            using (var cancellationTokenSource = new CancellationTokenSource())
            {
                // The bag sits inside the token source's using block, so both bindings are
                // disposed before the source they call Cancel on.
                using (var disposables = new DisposableBag(1))
                {
                    // Both bindings run the same combined check, so a change to either property
                    // re-tests both. For example, if the engine leaves Initialized while ScanState
                    // is still Scanning, the second condition is true and the token is cancelled.
                    disposables.Add(this._statusInfo.Bind(
                        statusInfo => statusInfo.ScanState,
                        () =>
                        {
                            if (this._statusInfo.ScanState != global::Calvotor.Abstractions.OnDemandScan.AvOnDemandScanState.Scanning ||
                                this._statusInfo.EngineState != global::Calvotor.Abstractions.Engine.EngineState.Initialized)
                            {
                                cancellationTokenSource.Cancel();
                            }
                        }));
                    disposables.Add(this._statusInfo.Bind(
                        statusInfo => statusInfo.EngineState,
                        () =>
                        {
                            if (this._statusInfo.ScanState != global::Calvotor.Abstractions.OnDemandScan.AvOnDemandScanState.Scanning ||
                                this._statusInfo.EngineState != global::Calvotor.Abstractions.Engine.EngineState.Initialized)
                            {
                                cancellationTokenSource.Cancel();
                            }
                        }));

                    // Passing the token ties the dialog's lifetime to the scan: once the scan ends
                    // or the engine stops being initialized, cancellation is signalled to
                    // ShowDialog.
                    if (this._messageDialogService.ShowDialog(
                            Strings.Scan_Stop_Caption,
                            Strings.Scan_Stop_Message,
                            (TrackingKey)Strings.Scan_Stop_Button_Yes,
                            new Suite.Client.Presentation.ViewModels.Dialogs.CustomDialogButtonParameters(
                                Strings.Scan_Stop_Button_No,
                                (TrackingKey)AvStopTrayButtonViewModel.ReliableButtonKey),
                            new Suite.Client.Presentation.ViewModels.Dialogs.CustomDialogButtonParameters(
                                Strings.GenericCancelButtonCaption,
                                (TrackingKey)AvStopTrayButtonViewModel.CancelButtonKey),
                            cancellationTokenSource.Token))
                    {
                        // Awaited inside both using blocks, so the bindings and token source stay
                        // alive until the stop request completes.
                        await this._scanControls.StopScanAsync(Suite.Common.Av.AntivirusReason.UI).ConfigureAwait(false);
                    }
                }
            }
        }
    }
}
