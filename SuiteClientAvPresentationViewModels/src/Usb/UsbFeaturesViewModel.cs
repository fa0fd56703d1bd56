/*
 * A view model that shows USB blocking flags read from an injected USB manager and writes the
 * edited ones back. The constructor starts an unawaited load that turns each stored integer field
 * into a bool. The apply command fetches the settings again and compares them with the read, write
 * and execute flags. If any differ, it builds a new settings element and saves it. IsBusy is
 * raised during both the load and the apply, every outcome shows a toast, and the back command
 * submits workflow data that opens the USB scan manager page.
 */
using NLog;
using Calvotor.Abstractions;
using System;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Rpc.Client;
using Suite.Client.Av;
using Suite.Client.Av.Presentation.Workflows.USB;
using Suite.Client.Localization.Properties.Aura;
using Suite.Client.Presentation.ViewModels.Toasts;
using Suite.Client.Presentation.Workflows;
using Suite.Common.Av.Communication;
using Suite.Common.Av.Communication.Queries;
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.ViewModels.Commands;
using Foundation.Sdk.Presentation.ViewModels.Navigation.Workflows;

// ReSharper disable LocalizableElement

#pragma warning disable CA1304 // Specify CultureInfo
#pragma warning disable CA1305 // Specify IFormatProvider

namespace Suite.Client.Av.Presentation.ViewModels.Usb
{
    internal class UsbFeaturesViewModel : ViewModel,
        IUsbFeaturesViewModel
    {
        /// <summary>
        /// One static logger is shared by all instances.
        /// </summary>
        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// These are the integer forms of a checked and an unchecked flag when building the element
        /// to save. Loading treats only exactly 1 as checked.
        /// </summary>
        private const int VALUE_CHECKED = 1;
        private const int VALUE_NOT_CHECKED = 0;

        private readonly IMessageToastService _messageToastService;
        private readonly IWorkflowDataAcceptor _workflowDataAcceptor;
        private readonly IUsbManager _usbManager;

        /// <summary>
        /// The fields behind the bound flags. The total-block flag is loaded for display, but it is
        /// not compared or taken from the view model when saving.
        /// </summary>
        private bool _isTotalBlock;
        private bool _isAccessBlock;
        private bool _isWriteBlock;
        private bool _isExecuteBlock;
        private bool _isBusy;

        private readonly IPresentationCommand _backCommand;
        private readonly IPresentationCommand _applySettingsCommand;

        public UsbFeaturesViewModel(
            IMessageToastService messageToastService,
            IWorkflowDataAcceptor workflowDataAcceptor,
            IUsbManager usbManager)
        {
            Logger.Info(nameof(UsbFeaturesViewModel) + "-ctor");

            Check.NotNull(messageToastService, nameof(messageToastService));
            Check.NotNull(usbManager, nameof(usbManager));
            Check.NotNull(workflowDataAcceptor, nameof(workflowDataAcceptor));

            _messageToastService = messageToastService;
            _workflowDataAcceptor = workflowDataAcceptor;
            _usbManager = usbManager;

            // Both commands wrap private async methods, so a command runs the whole awaited flow,
            // including its toasts and IsBusy handling.
            _applySettingsCommand = new AsyncCommand(ExecuteApplySettingsAsync);
            _backCommand = new AsyncCommand(ExecuteReturnBackAsync);

            Logger.Info(nameof(UsbFeaturesViewModel) + "-Before Task LoadUsbSettingsAsync");
            // The load task is not awaited, so the constructor returns before the settings arrive.
            // Until the load finishes, the flags keep their default of false.
            LoadUsbSettingsAsync().ConfigureAwait(false);
            Logger.Info(nameof(UsbFeaturesViewModel) + "-After Task LoadUsbSettingsAsync");
        }

        public bool IsTotalBlock
        {
            get => _isTotalBlock;
            set
            {
                if (SetProperty(ref _isTotalBlock, value))
                {
                    RaisePropertyChanged(nameof(IsTotalBlock));
                }
            }
        }

        public bool IsAccessBlock
        {
            get => _isAccessBlock;
            set
            {
                if (SetProperty(ref _isAccessBlock, value))
                {
                    RaisePropertyChanged(nameof(IsAccessBlock));
                }
            }
        }

        public bool IsWriteBlock
        {
            get => _isWriteBlock;
            set
            {
                if (SetProperty(ref _isWriteBlock, value))
                {
                    RaisePropertyChanged(nameof(IsWriteBlock));
                }
            }
        }

        public bool IsExecuteBlock
        {
            get => _isExecuteBlock;
            set
            {
                if (SetProperty(ref _isExecuteBlock, value))
                {
                    RaisePropertyChanged(nameof(IsExecuteBlock));
                }
            }
        }

        /// <summary>
        /// True while a load or an apply is in flight. Each of those methods resets it in its
        /// finally block.
        /// </summary>
        public bool IsBusy
        {
            get => _isBusy;
            set => SetProperty(ref _isBusy, value);
        }

        public IPresentationCommand BackCommand => _backCommand;

        public IPresentationCommand ApplySettingsCommand => _applySettingsCommand;

        private async Task LoadUsbSettingsAsync()
        {
            Logger.Info($"{nameof(LoadUsbSettingsAsync)}-Started loading USB settings");
            // Set before the request so the view shows busy at once. The finally block clears it
            // on success, on a null response and on a caught error.
            IsBusy = true;

            try
            {
                var response = await _usbManager.GetUsbSettingsAsync().ConfigureAwait(false);
                // A null response leaves every flag at its previous value and only logs a warning,
                // with no toast.
                if (response is not null)
                {
                    Logger.Info($"{nameof(LoadUsbSettingsAsync)}-USB settings: {response.Element}");
                    // The settings fields are compared with 1. For example, Read = 1 gives
                    // IsAccessBlock true, while Read = 0 or 2 gives false. Read maps to
                    // IsAccessBlock.
                    IsTotalBlock = response.Element.TotalBlock == 1;
                    IsAccessBlock = response.Element.Read == 1;
                    IsWriteBlock = response.Element.Write == 1;
                    IsExecuteBlock = response.Element.Execute == 1;
                }
                else
                {
                    Logger.Warn($"{nameof(LoadUsbSettingsAsync)}-USB settings are empty");
                }
            }
            catch (ServiceCommunicationException exc)
            {
                // Only ServiceCommunicationException is caught here. It shows a failure toast and
                // leaves the flags unchanged.
                Logger.Error(exc, $"{nameof(LoadUsbSettingsAsync)}-USB settings error");

                _messageToastService.Show(
                    Resources.Toast_FailedToLoadUSBSettings,
                    true,
                    TrackingKeys.AntivirusDroplistItemHuawei);
            }
            finally
            {
                IsBusy = false;
            }
        }

        private async Task ExecuteApplySettingsAsync()
        {
            try
            {
                Logger.Info($"{nameof(ExecuteApplySettingsAsync)}-Started action {nameof(ExecuteApplySettingsAsync)}");
                IsBusy = true;

                // The current settings are read again at apply time, so the fields this screen
                // does not edit are copied from the stored state rather than from the earlier
                // load.
                var response = await _usbManager.GetUsbSettingsAsync().ConfigureAwait(false);
                if (response is null)
                {
                    // With nothing to copy the unedited fields from, nothing is saved.
                    Logger.Error($"{nameof(ExecuteApplySettingsAsync)}-USB Settings is empty");

                    _messageToastService.Show(
                        Resources.Toast_FailedToSaveUSBSettings,
                        true,
                        TrackingKeys.Av_BrowserScanner_Scanner_Type_Standard_Antivirus);
                    return;
                }

                if (!IsChangedAny(response))
                {
                    // When the read, write and execute flags all match the stored values, no save
                    // is sent and a no-changes toast is shown instead.
                    Logger.Error($"{nameof(ExecuteApplySettingsAsync)}-USB Settings not changed");

                    _messageToastService.Show(
                        Resources.Toast_NoChangesFailToSaveUSBSettings,
                        true,
                        TrackingKeys.TrackingKeyLinkToR2Settings);
                    return;
                }

                // The argument order matters. The fourth, seventh and eighth arguments take the
                // edited access, write and execute flags as 1 or 0, and all other arguments,
                // TotalBlock included, are copied from the fresh response.
                var newSettings = new UsbSettingElements(
                    response.Element.ScanRemovableChecked,
                    response.Element.AutoManualScan,
                    response.Element.TotalBlock,
                    IsAccessBlock ? VALUE_CHECKED : VALUE_NOT_CHECKED,
                    response.Element.ActivityLog,
                    response.Element.AutorunInfBlock,
                    IsWriteBlock ? VALUE_CHECKED : VALUE_NOT_CHECKED,
                    IsExecuteBlock ? VALUE_CHECKED : VALUE_NOT_CHECKED,
                    response.Element.UsbWhitelist);

                var result = await _usbManager.SaveUsbSettingsAsync(newSettings)
                    .ConfigureAwait(false);

                // The save call reports success as a bool. False shows the same failure toast used
                // for a null response.
                if (!result)
                {
                    Logger.Error($"{nameof(ExecuteApplySettingsAsync)}-USB Settings not saved");

                    _messageToastService.Show(
                        Resources.Toast_FailedToSaveUSBSettings,
                        true,
                        TrackingKeys.Av_UsbPort_Anti_Botnet_Reputation_Colona);

                    return;
                }

                Logger.Info($"{nameof(ExecuteApplySettingsAsync)}-USB Settings saved successfully");
                // The second Show argument is false here, while every failure path passes true.
                _messageToastService.Show(
                    Resources.Toast_SuccessfulSaveUSBSettings,
                    false,
                    TrackingKeys.Av_UsbFeatures_SaveSuccess);
            }
            catch (ServiceCommunicationException exc)
            {
                Logger.Error(exc, $"{nameof(ExecuteReturnBackAsync)}-error of apply settings");

                _messageToastService.Show(
                    Resources.Toast_FailedToSaveUSBSettings,
                    true,
                    TrackingKeys.Av_AppButton_AntiCoin_Brave);
            }
            finally
            {
                // This runs on every exit, including the early returns above, so IsBusy never
                // stays true after an apply.
                IsBusy = false;
            }
        }

        /// <summary>
        /// Convert.ToInt32 turns each bool into 1 or 0, and the result is compared with the stored
        /// integer. For example, stored Write = 1 with IsWriteBlock false gives 1 != 0, so it
        /// counts as changed. Stored Write = 2 with IsWriteBlock true gives 2 != 1, which also
        /// counts as changed. TotalBlock is not checked.
        /// </summary>
        private bool IsChangedAny(UsbManagerResponse d)
            => d.Element.Write != Convert.ToInt32(IsWriteBlock)
               || d.Element.Read != Convert.ToInt32(IsAccessBlock)
               || d.Element.Execute != Convert.ToInt32(IsExecuteBlock);

        private Task ExecuteReturnBackAsync()
        {
            Logger.Info($"{nameof(ExecuteReturnBackAsync)}-Back to USB Scan Manager page");
            // The with-expression copies the workflow data built from this view model, replacing
            // only Action. The submit task is returned so the command awaits the navigation.
            return _workflowDataAcceptor.SubmitAsync(WorkflowData.From(this) with
            {
                Action = USBWorkflowActions.OpenUSBScanManagerPage
            });
        }
    }
}
