/*
 * Loads USB protection settings from a USB manager service, exposes them as integer flags plus two
 * boolean toggles for auto scan and whitelist, and writes the full settings set back whenever a
 * toggle changes. The constructor starts UpdateSettingsFromService without awaiting it. That
 * method copies the service's values into the properties, turns scan-removable on and saves if it
 * was off, then sets the toggles while the updatingSettings flag suppresses saving and
 * confirmation. Toggle setters run ApplyUsbSettings on a thread-pool task. A failed save shows a
 * toast chosen by action and toggle state, then reloads from the service. Two async commands
 * submit workflow data to open the feature and whitelist pages.
 */
using System;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using Calvotor.Abstractions;
using Foundation.Annotations;
using Foundation.Common.Collections;
using Foundation.Rpc.Client;
using Foundation.Sdk.Presentation.ViewModels.Navigation.Workflows;
using Foundation.Sdk.Presentation.ViewModels.Tracking;
using NLog;
using Suite.Client.Av.Presentation.ViewModels.Dialogs;
using Suite.Client.Av.Presentation.Workflows.USB;
using Suite.Client.Localization;
using Suite.Client.Localization.Properties.Aura;
using Suite.Client.Presentation.ViewModels.Dialogs;
using Suite.Client.Presentation.ViewModels.Toasts;
using Suite.Client.Presentation.Workflows;
using Suite.Common.Av.Communication;
using Foundation.Sdk.Presentation.ViewModels.Commands;

namespace Suite.Client.Av.Presentation.ViewModels.Usb
{
    internal sealed class UsbManagerViewModel: Foundation.Sdk.Presentation.ViewModels.ViewModel, IUsbManagerViewModel
    {
        #region Fields and Constants

        /// <summary>
        /// Shared by all instances of the class.
        /// </summary>
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly IMessageToastService messageToastService;

        private readonly IUsbManager iUsbManager;

        private readonly IWorkflowDataAcceptor workflowDataAcceptor;

        private readonly IMessageDialogService messageDialogService;

        /// <summary>
        /// Backing list handed out read-only through WhiteListUSBEntities.
        /// </summary>
        private readonly ObservableList<USBElements> whiteListUsbEntities = new ObservableList<USBElements>();

        /// <summary>
        /// Backing fields for the integer flags exchanged with the service. The code compares them
        /// against 1 for on and 0 for off.
        /// </summary>
        private int isScanRemovableChecked;

        private int isUsbWhitelistChecked;

        private int isManualScan;

        private int isAutoScan;

        /// <summary>
        /// Boolean mirrors of IsAutoScan and IsUsbWhitelistChecked bound to the toggles. Changing
        /// either one starts a save through its setter.
        /// </summary>
        private bool isAutoOn;

        private bool isWhiteListOn;

        /// <summary>
        /// True while UpdateSettingsFromService is applying service values. While it is set,
        /// ApplyUsbSettings returns without saving and IsWhiteListOn skips its confirmation dialog.
        /// </summary>
        private bool updatingSettings;

        /// <summary>
        /// Created once in the constructor and returned by OpenUsbFeaturesCommand and
        /// OpenUsbWhitelistCommand.
        /// </summary>
        private readonly IPresentationCommand openUsbFeatures;

        private readonly IPresentationCommand openUsbWhitelist;

        #endregion

        #region Ctor

        /// <summary>
        /// All five dependencies are null-checked before any is stored. The connected-devices
        /// factory is only checked and is not kept in a field.
        /// </summary>
        public UsbManagerViewModel(
            IMessageToastService messageToastService,
            Foundation.Composition.Lifetimes.IFactory<IUsbConnectedDevicesViewModel> usbConnectedDevicesDailogFactory,
            IWorkflowDataAcceptor workflowDataAcceptor,
            IMessageDialogService messageDialogService,
            IUsbManager usbManager)
        {
            Logger.Info(Resources.Av_ViewModels_UsbManager_CtorChecks_CreatingVM);
            Foundation.Annotations.Check.NotNull(messageToastService, nameof(messageToastService));
            Foundation.Annotations.Check.NotNull(usbConnectedDevicesDailogFactory, nameof(usbConnectedDevicesDailogFactory));
            Foundation.Annotations.Check.NotNull(workflowDataAcceptor, nameof(workflowDataAcceptor));
            Foundation.Annotations.Check.NotNull(usbManager, nameof(usbManager));
            Foundation.Annotations.Check.NotNull(messageDialogService, nameof(messageDialogService));

            this.messageToastService = messageToastService;
            this.iUsbManager = usbManager;
            this.workflowDataAcceptor = workflowDataAcceptor;
            this.messageDialogService = messageDialogService;
            this.openUsbFeatures = new AsyncCommand(OpenUsbFeatures);
            this.openUsbWhitelist = new AsyncCommand(OpenUsbWhitelist);
#pragma warning disable 4014
            // The load is not awaited, so the constructor returns while every setting still holds
            // its default of 0 or false. Warning 4014 is disabled around the call for that reason.
            UpdateSettingsFromService().ConfigureAwait(false);
#pragma warning restore 4014
        }

        #endregion

        #region Methods

        /// <summary>
        /// Pulls settings from the service into the properties, then derives the two toggles from
        /// them. ShowMessage also calls it to revert toggles after a failed save.
        /// </summary>
        private async Task UpdateSettingsFromService()
        {
            Logger.Info($"{50090990 ^ 0x2fc107a:X}");

            try
            {
                Suite.Common.Av.Communication.Queries.UsbManagerResponse usbSettings;

                // The flag is set before the await, so toggles raised while loading skip saving
                // and IsWhiteListOn shows no confirmation dialog. If the service call throws, the
                // catch below clears the flag, so later toggles are confirmed and saved again.
                this.updatingSettings = true;

                // Because of ConfigureAwait(false), the property assignments and change
                // notifications below can run off the UI thread.
                usbSettings = await iUsbManager.GetUsbSettingsAsync().ConfigureAwait(false);

                // On a null response the properties keep whatever values they already had, and
                // only a warning is logged.
                if (usbSettings != null)
                {
                    Logger.Info($"{0x3f26fc2 ^ 0xcca8a2f:X}" + Resources.UsbConnectedDevices_UpdateCurrentSettings_UsbSettings + usbSettings.Element.ToString());
                    this.IsScanRemovableChecked = usbSettings.Element.ScanRemovableChecked;
                    this.IsAutoManualScan = usbSettings.Element.AutoManualScan;
                    this.IsTotalBlockChecked = usbSettings.Element.TotalBlock;
                    this.IsReadChecked = usbSettings.Element.Read;
                    this.IsActivityLogChecked = usbSettings.Element.ActivityLog;
                    this.IsAutorunInfBlockChecked = usbSettings.Element.AutorunInfBlock;
                    this.IsWriteChecked = usbSettings.Element.Write;
                    this.IsExecuteChecked = usbSettings.Element.Execute;
                    this.IsUsbWhitelistChecked = usbSettings.Element.UsbWhitelist;
                    // AutoManualScan is split into two flags. A value of 1 gives IsAutoScan 1 and
                    // IsManualScan 0, a value of 0 gives 0 and 1, and any other value leaves both
                    // at 0.
                    this.IsAutoScan = this.IsAutoManualScan == 1 ? 1 : 0;
                    this.IsManualScan = this.IsAutoManualScan == 0 ? 1 : 0;
                }
                else
                {
                    Logger.Warn($"{1105236235 ^ 0x41e2c30b:X}");
                }

                // This branch also runs when the response was null and nothing had been loaded
                // yet. The flag is forced to 1 and the whole set is saved, and a
                // ServiceCommunicationException from that save lands in the catch below.
                if (this.IsScanRemovableChecked == 0)
                {
                    Logger.Info($"{0xe6dd09 ^ 0x376dd2:X}");
                    this.IsScanRemovableChecked = 1;
                    await SetDefaultUsbSettings().ConfigureAwait(false);
                }

                // These assignments go through the setters. A changed toggle queues
                // ApplyUsbSettings, which returns early because updatingSettings is still true,
                // and IsWhiteListOn shows no dialog.
                this.IsAutoOn = this.IsAutoScan == 1;
                this.IsWhiteListOn = this.IsUsbWhitelistChecked == 1;

                // Keeps the flag set for one more second, so saves that the toggle setters queued
                // on the thread pool see it set if they start within that window.
                await Task.Delay(1000).ConfigureAwait(false);
                this.updatingSettings = false;
            }
            catch (ServiceCommunicationException exception)
            {
                // Only ServiceCommunicationException is caught here. The flag is cleared before
                // the error toast is shown.
                this.updatingSettings = false;
                Logger.Error(exception, $"{3632826 ^ 0x376dd2:X}");
                messageToastService.Show(Resources.Toast_FailedToLoadUSBSettings, isError: true);
            }
        }

        /// <summary>
        /// Packs all nine integer settings in the order UsbSettingElements takes them and saves
        /// them. The bool the save returns is ignored here, and exceptions propagate to
        /// UpdateSettingsFromService.
        /// </summary>
        private async Task SetDefaultUsbSettings()
        {
            UsbSettingElements set = new UsbSettingElements(
                this.IsScanRemovableChecked,      
                this.IsAutoManualScan,            
                this.IsTotalBlockChecked,         
                this.IsReadChecked,               
                this.IsActivityLogChecked,        
                this.IsAutorunInfBlockChecked,    
                this.IsWriteChecked,              
                this.IsExecuteChecked,           
                this.IsUsbWhitelistChecked       
            );
            await iUsbManager.SaveUsbSettingsAsync(set).ConfigureAwait(false);
        }

        /// <summary>
        /// Parameterless wrapper so Task.Run can take it directly. It tags the save with the
        /// auto-scan action for logging and failure toasts.
        /// </summary>
        private async Task ApplyAutoScanSettings()
        {
            await this.ApplyUsbSettings(USBAction.AutoScan).ConfigureAwait(false);
        }

        /// <summary>
        /// Same wrapper for the whitelist toggle.
        /// </summary>
        private async Task ApplyWhitelistSettings()
        {
            await this.ApplyUsbSettings(USBAction.Whitelist).ConfigureAwait(false);
        }

        /// <summary>
        /// Saves the full settings set after a toggle change. Failures, whether a false result or a
        /// communication error, end in a toast and a reload.
        /// </summary>
        private async Task ApplyUsbSettings(USBAction action)
        {
            // Toggles changed by a load must not be written back to the service.
            if (this.updatingSettings)
            {
                return;
            }

            // Both toggles are converted on every save, whichever one changed. For example,
            // IsAutoOn true and IsWhiteListOn false give IsAutoManualScan 1 and
            // IsUsbWhitelistChecked 0. IsAutoScan and IsManualScan are not updated here.
            this.IsAutoManualScan = this.IsAutoOn ? 1 : 0;
            this.IsUsbWhitelistChecked = this.IsWhiteListOn ? 1 : 0;

            UsbSettingElements set = new UsbSettingElements(
                this.IsScanRemovableChecked,      
                this.IsAutoManualScan,            
                this.IsTotalBlockChecked,         
                this.IsReadChecked,               
                this.IsActivityLogChecked,        
                this.IsAutorunInfBlockChecked,    
                this.IsWriteChecked,              
                this.IsExecuteChecked,           
                this.IsUsbWhitelistChecked       
            );
            bool flag;
            try
            {
                // The service reports success as a bool, and false is treated as a failed save.
                flag = await this.iUsbManager.SaveUsbSettingsAsync(set).ConfigureAwait(false);
            }
            catch (ServiceCommunicationException exception)
            {
                // A save that can't reach the service has failed too: the toast and the reload
                // below follow.
                Logger.Error(exception);
                flag = false;
            }

            if (flag)
            {
                Logger.Info(string.Format(Resources.UsbConnectedDevices_ApplyUsbSettings_USBSettingsUpdated_WithDaemon, action));
            }
            else
            {
                Logger.Error(Resources.UsbConnectedDevices_ApplyUsbSettings_USBSettingsOperationFailed);
                // Shows the failure toast, then reloads so the toggles return to what the service
                // holds.
                await this.ShowMessage(action).ConfigureAwait(true);
            }
        }

        /// <summary>
        /// Chooses the toast from the action and the toggle's current value, which is still the
        /// value the user tried to set. For example, turning auto scan on with a failed save leaves
        /// IsAutoOn true and shows the enable-failed toast. The reload afterwards sets IsAutoOn
        /// from the service again.
        /// </summary>
        private async Task ShowMessage(USBAction action)
        {
            switch (action)
            {
                case USBAction.AutoScan:
                    if (this.IsAutoOn)
                    {
                        UsbManagerViewModel.Logger.Error($"{3262985217:X}");
                        this.messageToastService.Show(Resources.Toast_FailedToEnableAutoUSBScan, true, (TrackingKey)$"{2350451419:X}", false);
                    }
                    else
                    {
                        UsbManagerViewModel.Logger.Error($"{3470547668:X}");
                        this.messageToastService.Show(Resources.Toast_FailedToDisableAutoUSBScan, true, (TrackingKey)$"{1659440218:X}", false);
                    }
                    break;
                case USBAction.Whitelist:
                    if (this.IsWhiteListOn)
                    {
                        UsbManagerViewModel.Logger.Error($"{4281762591:X}");
                        this.messageToastService.Show(Resources.Toast_FailedToEnableUSBWhitelist, true, (TrackingKey)$"{3495273001:X}", false);
                    }
                    else
                    {
                        UsbManagerViewModel.Logger.Error($"{3849262377:X}");
                        this.messageToastService.Show(Resources.Toast_FailedToDisableUSBWhitelist, true, (TrackingKey)$"{39422879:X}", false);
                    }
                    break;
                default:
                    // An unknown action only logs. The reload below still runs.
                    UsbManagerViewModel.Logger.Error($"{1784935875:X}", action);
                    break;
            }
            // The reload sets updatingSettings, so the toggles it reverts do not start another
            // save.
            await this.UpdateSettingsFromService().ConfigureAwait(false);
        }

        /// <summary>
        /// Submits workflow data built from this view model, with Action replaced through a record
        /// with-expression, asking the workflow to open the feature page. Only
        /// ServiceCommunicationException is caught, and it is reported as a toast.
        /// </summary>
        private async Task OpenUsbFeatures()
        {
            Logger.Info($"{1923870405:X}");

            try
            {
                await this.workflowDataAcceptor.SubmitAsync(WorkflowData.From(this) with { Action = USBWorkflowActions.OpenFeaturePage });
                Logger.Info($"{892039553:X}");
            }
            catch (ServiceCommunicationException exception)
            {
                Logger.Error(exception, $"{871340417:X}");
                messageToastService.Show(Resources.Toast_FailedToOpenUSBFeatures, isError: true);
            }
        }

        /// <summary>
        /// Same flow as OpenUsbFeatures, with the action set to open the whitelist page.
        /// </summary>
        private async Task OpenUsbWhitelist()
        {
            Logger.Info($"{1923870405:X}");

            try
            {
                await this.workflowDataAcceptor.SubmitAsync(WorkflowData.From(this) with { Action = USBWorkflowActions.OpenWhiteListPage });
                Logger.Info($"{3483490039:X}");
            }
            catch (ServiceCommunicationException exception)
            {
                Logger.Error(exception, $"{2161820815:X}");
                messageToastService.Show(Resources.Toast_FailedToOpenUSBWhitelist, isError: true);
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Read-only view over the backing list, so callers cannot change it through this property.
        /// </summary>
        public IObservableReadOnlyCollection<USBElements> WhiteListUSBEntities => this.whiteListUsbEntities;

        /// <summary>
        /// Setting the current value does nothing, so repeated assignments raise no event and start
        /// no save.
        /// </summary>
        public bool IsAutoOn
        {
            get
            {
                return this.isAutoOn;
            }
            set
            {
                if (this.isAutoOn != value)
                {
                    this.isAutoOn = value;
                    RaisePropertyChanged(nameof(IsAutoOn));
#pragma warning disable 4014
                    // The save runs on a thread-pool task and is not awaited, so the setter
                    // returns at once. The save handles its own failures, and rapid toggles can
                    // start overlapping saves.
                    Task.Run(ApplyAutoScanSettings);
#pragma warning restore 4014
                }
            }
        }

        /// <summary>
        /// Turning the whitelist on or off outside a load asks for confirmation first. The on and
        /// off cases use different messages and tracking keys.
        /// </summary>
        public bool IsWhiteListOn
        {
            get
            {
                return this.isWhiteListOn;
            }
            set
            {
                if (this.isWhiteListOn != value)
                {
                    if (!this.updatingSettings)
                    {
                        // ShowDialog returns a bool synchronously, so the setter blocks until the
                        // user answers.
                        var result = value ? this.messageDialogService.ShowDialog(
                                                                    title: Localization.Properties.Aura.Resources.ModuleName_UsbManager,
                                                                    message: Localization.Properties.Aura.Resources.UsbWhitelist_OnMessage,
                                                                    placement: (TrackingKey)$"{2008414798:X}",
                                                                    defaultCommandParameters: new CustomDialogButtonParameters(
                                                                        Localization.Properties.Aura.Resources.Yes, (TrackingKey)$"{1228162278:X}"),
                                                                              cancelCommandParameters: new CustomDialogButtonParameters(
                                                                                Localization.Properties.Aura.Resources.No, (TrackingKey)$"{3904762805:X}"),
                                                                              showCancel: true, cancellationToken: CancellationToken.None) : this.messageDialogService.ShowDialog(
                                        title: Localization.Properties.Aura.Resources.ModuleName_UsbManager,
                                        message: Localization.Properties.Aura.Resources.UsbWhitelist_OffMessage,
                                        placement: (TrackingKey)$"{2024272750:X}",
                                        defaultCommandParameters: new CustomDialogButtonParameters(
                                                Localization.Properties.Aura.Resources.Yes, (TrackingKey)$"{178448546:X}"),
                                        cancelCommandParameters: new CustomDialogButtonParameters(
                                            Localization.Properties.Aura.Resources.No, (TrackingKey)$"{3396431865:X}"),
                                        showCancel: true, cancellationToken: CancellationToken.None);

                        // When the user declines, the field and its change notification are both
                        // skipped, so the property keeps its old value.
                        if (!result)
                        {
                            Logger.Info($"{2626033371:X}");
                            return;
                        }
                    }

                    this.isWhiteListOn = value;
                    RaisePropertyChanged(nameof(IsWhiteListOn));
#pragma warning disable 4014
                    // Same unawaited thread-pool save as in IsAutoOn. The save handles its own
                    // failures.
                    Task.Run(ApplyWhitelistSettings);
#pragma warning restore 4014
                }
            }
        }

        /// <summary>
        /// Both enabled flags depend only on IsScanRemovableChecked being exactly 1. Its setter
        /// raises change notifications for both.
        /// </summary>
        public bool IsManualScanEnabled => this.IsScanRemovableChecked == 1;

        public bool IsAutoScanEnabled => this.IsScanRemovableChecked == 1;
        /// <summary>
        /// Plain auto-property without change notification. It is set from the service during a
        /// load and from IsAutoOn in ApplyUsbSettings.
        /// </summary>
        public int IsAutoManualScan { get; set; }
        /// <summary>
        /// Raises changes for itself and for the two enabled flags derived from it.
        /// </summary>
        public int IsScanRemovableChecked
        {
            get
            {
                return this.isScanRemovableChecked;
            }
            set
            {
                if (this.isScanRemovableChecked != value)
                {
                    Logger.Info(CultureInfo.InvariantCulture, $"{2575594169:X}", value);
                    this.isScanRemovableChecked = value;
                    RaisePropertyChanged(nameof(IsScanRemovableChecked));
                    RaisePropertyChanged(nameof(IsAutoScanEnabled));
                    RaisePropertyChanged(nameof(IsManualScanEnabled));
                }
            }
        }

        /// <summary>
        /// The plain int settings from here down are loaded from the service and passed back
        /// unchanged on every save.
        /// </summary>
        public int IsTotalBlockChecked { get; set; }
        public int IsUsbWhitelistChecked
        {
            get
            {
                return this.isUsbWhitelistChecked;
            }
            set
            {
                if (this.isUsbWhitelistChecked != value)
                {
                    Logger.Info(CultureInfo.InvariantCulture, $"{3385097277:X}", value);
                    this.isUsbWhitelistChecked = value;
                    RaisePropertyChanged(nameof(IsUsbWhitelistChecked));
                }
            }
        }

        public int IsReadChecked { get; set; }
        public int IsManualScan
        {
            get
            {
                return this.isManualScan;
            }
            set
            {
                if (this.isManualScan != value)
                {
                    Logger.Info(CultureInfo.InvariantCulture, $"{2915813355:X}", value);
                    this.isManualScan = value;
                    RaisePropertyChanged(nameof(IsManualScan));
                }
            }
        }

        public int IsActivityLogChecked { get; set; }
        public int IsAutoScan
        {
            get
            {
                return this.isAutoScan;
            }
            set
            {
                if (this.isAutoScan != value)
                {
                    Logger.Info(CultureInfo.InvariantCulture, $"{3399060315:X}", value);
                    this.isAutoScan = value;
                    RaisePropertyChanged(nameof(IsAutoScan));
                }
            }
        }

        public int IsAutorunInfBlockChecked { get; set; }
        public int IsWriteChecked { get; set; }
        public int IsExecuteChecked { get; set; }
        /// <summary>
        /// Not read from the service or included in the saved settings by this class.
        /// </summary>
        public int IsBlockAllPhoneDevicesChecked { get; set; }
        /// <summary>
        /// Both commands run their method asynchronously and report failures with a toast.
        /// </summary>
        public IPresentationCommand OpenUsbFeaturesCommand => this.openUsbFeatures;
        public IPresentationCommand OpenUsbWhitelistCommand => this.openUsbWhitelist;

        #endregion
    }
}
