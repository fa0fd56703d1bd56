/*
 * Backs a page that lists attached USB devices and adds the selected one to a whitelist under a
 * user-given name. The constructor subscribes to attach events and starts a first refresh. Each
 * refresh rebuilds the shared observable list and sets IsEmpty and AllUsbsWhitelisted. Refreshes
 * also run after each attach event and after every add attempt. The back command submits workflow
 * data that opens the whitelist page, and cleanup unsubscribes from attach events and empties the
 * list.
 */
using System;
using System.Threading.Tasks;
using Suite.Client.Av.Presentation;
using Suite.Common.Av.Communication;
using Foundation.Annotations;
using NLog;
using Suite.Client.Presentation.ViewModels.Toasts;
using Suite.Client.Presentation.Workflows;
using Foundation.Sdk.Presentation.ViewModels.Navigation.Workflows;
using Foundation.Rpc.Client;
using Suite.Client.Av.Presentation.Workflows.USB;
using Suite.Client.Av;
using Foundation.Sdk.Composition;
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.ViewModels.Commands;
using Foundation.Common.Collections;
using Suite.Client.Localization.Properties.Aura;


namespace Suite.Client.Av.Presentation.ViewModels.Usb
{
    internal class UsbAddToWhitelistViewModel : ViewModel, IUsbAddToWhitelistViewModel, ICleanableComponent
    {
        #region Private Members

        private static readonly ILogger Log = LogManager.GetCurrentClassLogger();
        private readonly IUSBScanEventsHandler _usbScanEventsHandler;
        private readonly IMessageToastService _messageToastService;
        private readonly IWorkflowDataAcceptor _workflowDataAcceptor;
        private readonly IUsbManager _usbManager;

        /// <summary>
        /// The one list instance exposed as AllUsbEntities; refreshes clear and refill it in place,
        /// so bound views see the changes without a new collection.
        /// </summary>
        private ObservableList<USBElements> _attachedUSBsList { get; }
        private string _usbName = string.Empty;
        /// <summary>
        /// Starts as a placeholder with an empty serial number, so the add command reports that no
        /// device is selected until the user picks a real entry.
        /// </summary>
        private USBElements _selectedUsbEntity = new USBElements(string.Empty, string.Empty);
        private bool _isEmpty;
        private bool _allUsbsWhitelisted;

        private readonly IPresentationCommand _backCommand;
        private readonly IPresentationCommand _addToWhitelistCommand;

        #endregion

        #region C'tor/D'tor

        public UsbAddToWhitelistViewModel(IMessageToastService messageToastService,
            IWorkflowDataAcceptor workflowDataAcceptor,
            IUSBScanEventsHandler usbAttachedEvent,
            IUsbManager usbManager)
        {
            Check.NotNull(messageToastService, nameof(messageToastService));
            Check.NotNull(usbManager, nameof(usbManager));
            Check.NotNull(workflowDataAcceptor, nameof(workflowDataAcceptor));
            Check.NotNull(usbAttachedEvent, nameof(usbAttachedEvent));

            _messageToastService = messageToastService;
            _workflowDataAcceptor = workflowDataAcceptor;
            _usbScanEventsHandler = usbAttachedEvent;
            // Removed again in ViewModel_CleanedUp; while subscribed, the events handler keeps
            // this view model reachable and keeps triggering refreshes.
            _usbScanEventsHandler.IsUsbAttached += UpdateUsbElementsOnAttach;
            _usbManager = usbManager;
            _attachedUSBsList = new ObservableList<USBElements>();
            UsbName = Resources.USBWhitelistDefaultTextBoxText;
            CleanedUp += ViewModel_CleanedUp;
            _backCommand = new AsyncCommand(DoBackAsync);
            _addToWhitelistCommand = new AsyncCommand(DoAddToWhitelistAsync);
            // Not awaited, so the constructor returns before the first load finishes and the list
            // starts empty until the service calls complete.
            UpdateUsbElementsAsync().ConfigureAwait(false);

        }
        #endregion

        #region Public Properties

        /// <summary>
        /// A change also notifies a property named "FriendlyName", so bindings on that name update
        /// together with UsbName.
        /// </summary>
        public string UsbName { get => _usbName; set { if (SetProperty(ref _usbName, value)) { RaisePropertyChanged("FriendlyName"); } } }
        public bool IsEmpty { get => _isEmpty; set { if (SetProperty(ref _isEmpty, value)) { RaisePropertyChanged(nameof(IUsbAddToWhitelistViewModel.IsEmpty)); } } }
        public bool AllUsbsWhitelisted { get => _allUsbsWhitelisted; set { if (SetProperty(ref _allUsbsWhitelisted, value)) { RaisePropertyChanged(nameof(IUsbAddToWhitelistViewModel.AllUsbsWhitelisted)); } } }
        public USBElements SelectedUsbEntity { get => _selectedUsbEntity; set { if (SetProperty(ref _selectedUsbEntity, value)) { RaisePropertyChanged(nameof(IUsbAddToWhitelistViewModel.SelectedUsbEntity)); } } }
        public IObservableReadOnlyCollection<Suite.Common.Av.Communication.USBElements> AllUsbEntities => _attachedUSBsList;
        public IPresentationCommand BackCommand => _backCommand;
        public IPresentationCommand AddToWhitelistCommand => _addToWhitelistCommand;
        #endregion

        #region Private Methods


        private async Task UpdateUsbElementsAsync()
        {
            try
            {
                //Always show as usb manager page
                AllUsbsWhitelisted = false;
                // The calls run one after another; any of them throwing a
                // ServiceCommunicationException skips the rest and shows the failure toast
                // instead.
                var attachedUsbCountResponse = await _usbManager.GetUnfilteredAttachedUsbsCountAsync().ConfigureAwait(continueOnCapturedContext: false);
                var attachedUsbResponse = await _usbManager.GetAttachedUsbAsync().ConfigureAwait(continueOnCapturedContext: false);
                var whitelistedUsbs = await _usbManager.GetWhitelistedUsbAsync().ConfigureAwait(continueOnCapturedContext: false);
                await _usbManager.GetUsbSettingsAsync().ConfigureAwait(continueOnCapturedContext: false);


                // A null response marks the page empty but leaves the list untouched, so entries
                // from an earlier refresh stay in it.
                if (attachedUsbResponse != null)
                {
                    _attachedUSBsList.Clear();
                    foreach (var element in attachedUsbResponse.Elements)
                    {
                        _attachedUSBsList.Add(element);
                    }
                    IsEmpty = _attachedUSBsList.Count == 0;
                }
                else
                {
                    IsEmpty = true;
                }

                // Example: two whitelisted devices, no entries in the attached list and an
                // unfiltered count of 1 give true; a count of 0 leaves it false, as reset at the
                // start.
                if (whitelistedUsbs != null && whitelistedUsbs.Elements.Count != 0 && _attachedUSBsList.Count == 0 && attachedUsbCountResponse != null && attachedUsbCountResponse.Count > 0)
                {
                     
                    AllUsbsWhitelisted = true;
                }

            }
            catch (ServiceCommunicationException ex)
            {
                // Only ServiceCommunicationException is handled here; other exceptions reach the
                // caller or, from the constructor's unawaited call, the returned task.
                Log.Error(ex, "Service USB: Failed to Update list of attached USB devices");
                _messageToastService.Show(Resources.Toast_FailedToLoadUSBDevices, isError: true);
            }
        }

        /// <summary>
        /// Runs a full refresh for every attach event; the event raiser does not wait for it to
        /// finish.
        /// </summary>
        async void UpdateUsbElementsOnAttach(object sender, EventArgs e)
        {
            await UpdateUsbElementsAsync().ConfigureAwait(false);
        }

        private async Task DoAddToWhitelistAsync()
        {
            // A null selection or one without a serial number is rejected before any service call.
            if (SelectedUsbEntity == null || string.IsNullOrEmpty(SelectedUsbEntity.USBSerialNumber))
            {
                _messageToastService.ShowError(Resources.Toast_NoUSBDeviceSelected);
                return;
            }

            // An empty name falls back to a default resource text; since UsbName starts as the
            // default text-box text, that text is sent unless the user changes it.
            var name = string.IsNullOrEmpty(UsbName) ? Resources.Mba_UsbDevice : UsbName;
            var usbSet = await _usbManager.SetUSBWhiteListAsync(SelectedUsbEntity, name).ConfigureAwait(false);
            if (usbSet)
            {
                _messageToastService.Show(Resources.Toast_USBAddedToWhitelistSuccessfully);
            }
            else
            {
                _messageToastService.ShowError(Resources.Toast_FailedToAddUSBDevice);
            }
            // Refreshes after success and failure alike, so a newly whitelisted device can leave
            // the attached list.
            await UpdateUsbElementsAsync().ConfigureAwait(false);
        }

        private Task DoBackAsync()
        {
            // The with expression copies the data built from this view model and sets only its
            // Action.
            return _workflowDataAcceptor.SubmitAsync(WorkflowData.From(this) with { Action = USBWorkflowActions.OpenWhiteListPage });
        }

        #endregion

        #region Event Handling

        void ViewModel_CleanedUp(object sender, EventArgs e)
        {
            _usbScanEventsHandler.IsUsbAttached -= UpdateUsbElementsOnAttach;
            // Emptying the list at cleanup drops the device entries held by this view model.
            _attachedUSBsList.Clear();
        }

        #endregion
    }
}
