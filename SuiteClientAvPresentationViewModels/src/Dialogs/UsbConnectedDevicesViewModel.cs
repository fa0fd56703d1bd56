/*
 * Keeps a dialog's list of attached USB devices and adds one chosen device to a whitelist under a
 * user-supplied name. The list is fetched from the USB manager when the object is constructed and
 * again whenever the scan events handler reports an attachment. The whitelist command needs
 * exactly one selected device. On success it raises AddedWhitelistData, shows a toast and closes
 * the dialog; on any problem it sets ErrorMessage, which clears itself after three seconds. The
 * CleanedUp handler undoes the attach subscription and empties the list.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Foundation.Rpc.Client;
using Foundation.Common.Collections;
using Foundation.Annotations;
using Foundation.Rpc;
using Suite.Client.Av;
using Suite.Client.Presentation.ViewModels.Toasts;
using Foundation.Sdk.Presentation.ViewModels.Commands;
using Foundation.Sdk.Presentation.ViewModels.Dialogs;
using Foundation.Sdk.Presentation.ViewModels.Tracking;
using Suite.Common.Av.Communication;

namespace Suite.Client.Av.Presentation.ViewModels.Dialogs
{
    /// <summary>
    /// ViewModel for the dialog listing the connected USB devices.
    /// </summary>
    public class UsbConnectedDevicesViewModel : DialogViewModel, IUsbConnectedDevicesViewModel
    {
        private readonly IUsbManager _usbManager;
        private readonly IMessageToastService _messageToastService;
        private readonly IUSBScanEventsHandler _usbScanEventsHandler;
        /// <summary>
        /// Backing store for USBDevices; GetAttachedUsbAsync replaces its whole content, and
        /// OnCleanedUp empties it.
        /// </summary>
        private readonly ObservableList<USBElements> _usbDevices = new ObservableList<USBElements>();
        private string _usbNameStr;
        private string _errorMessage;
        /// <summary>
        /// Private delegate behind the public AddedWhitelistData accessors; OnAddedWhitelistData
        /// raises it.
        /// </summary>
        private event EventHandler _addedWhitelistData;
        private readonly IPresentationCommand _addWhitelistUSBCommand;
        private readonly IPresentationCommand _closeUSBPopUpCommand;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="usbManager">Usb manager</param>
        /// <param name="messageToastService">MessageToast service</param>
        /// <param name="usbAttachedEvent">usb scan events handler</param>
        public UsbConnectedDevicesViewModel(IUsbManager usbManager, IMessageToastService messageToastService, IUSBScanEventsHandler usbAttachedEvent)
        {
            Check.NotNull(usbManager, nameof(usbManager));
            Check.NotNull(messageToastService, nameof(messageToastService));
            _usbManager = usbManager;
            _usbScanEventsHandler = usbAttachedEvent;
            // Both fields start empty rather than null, so the USBNameStr setter below compares
            // against an empty string and raises PropertyChanged if the initial name differs.
            _errorMessage = string.Empty;
            _usbNameStr = string.Empty;
            _messageToastService = messageToastService;
            _addWhitelistUSBCommand = new AsyncCommand(ExecuteAddWhitelistUSBCommandAsync);
            _closeUSBPopUpCommand = new DelegateCommand(ExecuteCloseUSBPopUpCommand);
            USBNameStr = UsbDialogStrings.InitialUsbName();
            // The load is started but not awaited, so the constructor returns before the list is
            // filled and items appear later.
            GetAttachedUsbAsync().ConfigureAwait(false);
            // An event publisher keeps a reference to its subscriber, so this handler must be
            // removed in OnCleanedUp.
            _usbScanEventsHandler.IsUsbAttached += OnUsbAttached;
            CleanedUp += OnCleanedUp;
        }

        /// <summary>
        /// This event will be raised when the data is added to whitelist
        /// </summary>
        public event EventHandler AddedWhitelistData
        {
            add { _addedWhitelistData += value; }
            remove { _addedWhitelistData -= value; }
        }

        /// <summary>
        /// USB attached collection
        /// </summary>
        public IObservableReadOnlyCollection<USBElements> USBDevices { get { return _usbDevices; } }

        /// <summary>
        /// Command to execute add whitelist.
        /// </summary>
        public IPresentationCommand AddWhitelistUSBCommand => _addWhitelistUSBCommand;

        /// <summary>
        /// Command to close USB pop up
        /// </summary>
        public IPresentationCommand CloseUSBPopUpCommand => _closeUSBPopUpCommand;

        /// <summary>
        /// USB name
        /// </summary>
        public string USBNameStr
        {
            // The fallback name is returned only if a null has been assigned, since the
            // constructor never leaves the field null.
            get { return _usbNameStr ?? UsbDialogStrings.FallbackUsbName(); }
            set
            {
                if (_usbNameStr != value)
                {
                    _usbNameStr = value;
                    RaisePropertyChanged(nameof(USBNameStr));
                }
            }
        }

        /// <summary>
        /// Error message
        /// </summary>
        public string ErrorMessage
        {
            get { return _errorMessage; }
            set
            {
                // A non-empty value schedules a clear; the clear sets an empty value, which
                // schedules nothing. Setting "X" therefore leads to one reset to empty after 3000
                // ms, and no loop follows.
                if (SetProperty(ref _errorMessage, value, null, nameof(ErrorMessage)))
                {
                    RaisePropertySet(value, nameof(ErrorMessage));
                    if (!string.IsNullOrEmpty(value))
                    {
                        SetErrorMessageAsync();
                    }
                }
            }
        }

        private void OnUsbAttached(object d, EventArgs e)
        {
            GetAttachedUsbAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Timers are never cancelled, so each one resets whatever message is current. If a second
        /// message is set 2 s after the first, the first timer clears it after only 1 s.
        /// </summary>
        private async void SetErrorMessageAsync()
        {
            await Task.Delay(3000);
            ErrorMessage = string.Empty;
        }

        private async Task ExecuteAddWhitelistUSBCommandAsync(object parameter)
        {
            // A device counts as chosen only through its own IsSelected flag.
            var attachedUSB = USBDevices.Where(d => d.IsSelected).ToList();

            if (attachedUSB.Count == 0)
            {
                ErrorMessage = UsbDialogStrings.NoDeviceSelected();
            }
            else if (attachedUSB.Count > 1)
            {
                ErrorMessage = UsbDialogStrings.MultipleDevicesSelected();
            }
            else
            {
                // Only one element reaches this loop, because zero or several selections are
                // rejected above.
                foreach (var d in attachedUSB)
                {
                    // An empty name is replaced by the default whitelist name before it is sent.
                    var tempUsbNameStr = string.IsNullOrEmpty(USBNameStr) ? UsbDialogStrings.DefaultWhitelistName() : USBNameStr;
                    // With ConfigureAwait(false), the event, toast, Close and ErrorMessage calls
                    // below may run off the original synchronization context.
                    var flag = await _usbManager.SetUSBWhiteListAsync(d, tempUsbNameStr).ConfigureAwait(false);
                    if (flag)
                    {
                        OnAddedWhitelistData();
                        _messageToastService.Show(UsbDialogStrings.WhitelistAdded(), false, (TrackingKey)UsbDialogStrings.WhitelistAddedTrackingKey(), false);
                        // The dialog closes only on success; on failure it stays open with the
                        // error shown.
                        Close(false);
                    }
                    else
                    {
                        ErrorMessage = UsbDialogStrings.WhitelistFailed();
                    }
                }
            }
        }

        protected void OnAddedWhitelistData()
        {
            // The null-conditional call lets the event be raised with no subscribers.
            _addedWhitelistData?.Invoke(this, EventArgs.Empty);
        }

        private async Task GetAttachedUsbAsync()
        {
            try
            {
                var attachedUsb = await _usbManager.GetAttachedUsbAsync().ConfigureAwait(false);
                // A null result leaves the current list untouched. Otherwise the list is cleared
                // before refilling, so repeated attach events never duplicate devices.
                if (attachedUsb != null)
                {
                    _usbDevices.Clear();
                    foreach (var d in attachedUsb.Elements)
                    {
                        _usbDevices.Add(d);
                    }
                }
            }
            catch (ServiceCommunicationException e)
            {
                // Only ServiceCommunicationException is caught here, and its message is appended
                // to the failure text in the toast.
                _messageToastService.Show(UsbDialogStrings.AttachedUsbFailed() + e.Message, true, (TrackingKey)UsbDialogStrings.AttachedUsbFailedTrackingKey(), false);
            }
        }

        private void ExecuteCloseUSBPopUpCommand()
        {
            Close(false);
        }

        private void OnCleanedUp(object d, EventArgs e)
        {
            // After cleanup, attach events no longer trigger reloads into this instance.
            _usbScanEventsHandler.IsUsbAttached -= OnUsbAttached;
            _usbDevices.Clear();
        }
    }
}
