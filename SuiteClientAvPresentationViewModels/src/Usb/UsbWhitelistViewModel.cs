/*
 * Backs a USB whitelist page. Construction starts loading the whitelisted devices from the USB
 * manager into an observable list. Commands cover going back, adding, removing, selecting all and
 * reacting to a single item's checkbox. Navigation submits workflow data carrying an action to the
 * workflow data acceptor, while deletion sends the selected items to the USB manager and then
 * reloads the list. IsChecked and each item's IsSelected flag are kept in step both ways, and
 * failures surface as toasts, with service communication errors from loading and adding also
 * logged.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Calvotor.Abstractions;
using Foundation.Annotations;
using Foundation.Sdk.Composition;
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.ViewModels.Commands;
using NLog;
using Suite.Client.Av.Presentation.Workflows.USB;
using Suite.Client.Presentation.ViewModels.Toasts;
using Suite.Client.Presentation.Workflows;
using Foundation.Common.Collections;
using Foundation.Sdk.Presentation.ViewModels.Navigation.Workflows;
using Foundation.Sdk.Presentation.ViewModels.Tracking;
using Foundation.Rpc.Client;
using Suite.Common.Av.Communication;

namespace Suite.Client.Av.Presentation.ViewModels.Usb
{
    internal class UsbWhitelistViewModel : ViewModel, IUsbWhitelistViewModel
    {
        private static readonly ILogger _logger = LogManager.GetCurrentClassLogger();
        private readonly IMessageToastService _messageToastService;
        private readonly IWorkflowDataAcceptor _workflowDataAcceptor;
        private readonly IUsbManager _usbManager;
        /// <summary>
        /// Shared by every command and exposed through WhitelistedUsbEntities. Loading and
        /// select-all clear and refill it in place rather than assigning a new list, so bindings
        /// keep watching the same instance.
        /// </summary>
        private ObservableList<USBElements> _whitelistedUsbEntities;      
        private bool _isChecked;
        private bool _isEmpty;        
        public UsbWhitelistViewModel(
            IMessageToastService messageToastService,
            IWorkflowDataAcceptor workflowDataAcceptor,
            IUsbManager usbManager
            )
        {
            Check.NotNull(usbManager, nameof(usbManager));
            Check.NotNull(messageToastService, nameof(messageToastService));
            Check.NotNull(workflowDataAcceptor, nameof(workflowDataAcceptor));

            _messageToastService = messageToastService;
            _workflowDataAcceptor = workflowDataAcceptor;
            _usbManager = usbManager;

            _whitelistedUsbEntities = new ObservableList<USBElements>();
            BackCommand = new AsyncCommand(BackButtonExecuteAsync, null);
            SelectAllCommand = new DelegateCommand(SelectOrUnselectAllExecute, null);
            RemoveFromWhitelistCommand = new AsyncCommand(DeleteUSBExecute, null);
            AddToWhitelistCommand = new AsyncCommand(AddUSBExecuteAsync, null);
            ItemCheckChangedCommand = new DelegateCommand(SelectedUsbCheckedChangedExecute, null);

            // The load is started but not awaited, so the constructor returns before the list is
            // filled; the list and IsEmpty change later, when the service call completes.
            LoadAllSettingsDataAsync().ConfigureAwait(false);

        }           

        /// <summary>
        /// Whitelisted USB devices
        /// </summary>
        public IObservableReadOnlyCollection<USBElements> WhitelistedUsbEntities
        {
            get
            {
                return _whitelistedUsbEntities;
            }
        }

        /// <summary>
        /// USB Back command
        /// </summary>
        public IPresentationCommand BackCommand { get; }

        /// <summary>
        /// Select or unselect all USB command
        /// </summary>
        public IPresentationCommand SelectAllCommand { get; }

        /// <summary>
        /// Selected and checked delete USB command
        /// </summary>
        public IPresentationCommand RemoveFromWhitelistCommand { get; }

        /// <summary>
        /// Selected and checked USB device to add white list command
        /// </summary>
        public IPresentationCommand AddToWhitelistCommand { get; }

        /// <summary>
        /// UsbItemCheckChangedCommand 
        /// </summary>
        public IPresentationCommand ItemCheckChangedCommand { get; }
      
        /// <summary>
        /// Select all or unchecked all command property
        /// </summary>
        public bool IsChecked
        {
            get
            {
                return _isChecked;
            }
            set
            {
                // SetProperty returns true only when the stored value actually changed, so the
                // extra notification is skipped when the same value is set again.
                if(SetProperty(ref _isChecked, value))
                {
                    RaisePropertyChanged(nameof(IsChecked));
                }
            }
        }

        /// <summary>
        /// Is empty property to notify when whitelisted USBs are empty
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                return _isEmpty;
            }
            set
            {
                // Same pattern as IsChecked: the notification fires only when the empty state
                // flips.
                if(SetProperty(ref _isEmpty, value))
                {
                    RaisePropertyChanged(nameof(IsEmpty));
                }
            }
        }
        /// <summary>
        /// Method triggered when back button is clicked
        /// </summary>
        /// <returns>Task</returns>
        private Task BackButtonExecuteAsync()
        {
            // The with expression copies the workflow data built from this view model and replaces
            // only its Action, asking the workflow to show the USB scan manager page.
            return _workflowDataAcceptor.SubmitAsync(WorkflowData.From(this) with { Action = USBWorkflowActions.OpenUSBScanManagerPage });
        }

        /// <summary>
        /// Method triggered when the check state of an item changes
        /// </summary>
        /// <returns>Nothing</returns>
        private void SelectedUsbCheckedChangedExecute()
        {
            // Recomputes the select-all box from the items: with three items all selected and
            // IsChecked true, unchecking one makes Any find an unselected item and clears
            // IsChecked. Checking the last unselected item while IsChecked is false makes All true
            // and sets it. On an empty list All is true, so IsChecked becomes true.
            if (IsChecked)
            {
                if (WhitelistedUsbEntities.Any(x => !x.IsSelected))
                {
                    IsChecked=false;
                }
            }
            else
            {
                if (WhitelistedUsbEntities.All(x => x.IsSelected))
                {
                    IsChecked = true;
                }
            }         
        }

        /// <summary>
        /// Method triggered when select all or unselect all clicked
        /// </summary>
        /// <returns>Nothing</returns>
        private void SelectOrUnselectAllExecute()
        {
            // The items are copied before Clear so they can be re-added. Each is removed and added
            // back with IsSelected set to IsChecked, so the observable list reports a change for
            // every entry.
            var whitelistedUsbEntities = _whitelistedUsbEntities.ToList();
            _whitelistedUsbEntities.Clear();         
            foreach (var whitelistedUsbEntity in whitelistedUsbEntities)
            {
                whitelistedUsbEntity.IsSelected = IsChecked;
                _whitelistedUsbEntities.Add(whitelistedUsbEntity);
            }          
        }

        private async Task DeleteUSBExecute()
        {
            // Copies the selected items into a separate list. The Where query is lazy, so this
            // fixes the set that is sent and counted before any await.
            var whitelistedUsbEntities = new ObservableList<USBElements>();
            var selectedUSBEntitities = _whitelistedUsbEntities.Where(d => d.IsSelected == true);
            foreach (var usbItem in selectedUSBEntitities)
            {
                whitelistedUsbEntities.Add(usbItem);
            }

            // With nothing selected, only an error toast is shown and the USB manager is not
            // called.
            if (!whitelistedUsbEntities.Any())
            {
                _messageToastService.Show(Localization.Properties.Aura.Resources.Toast_NoUSBDeviceSelected, true);
                return;
            }
            // The selected items and their count go to the USB manager, which reports success as a
            // bool.
            var result = await _usbManager.DeleteUSBWhiteListDataAsync(whitelistedUsbEntities, whitelistedUsbEntities.Count).ConfigureAwait(false);

            if (result)
            {
                _messageToastService.Show(Localization.Properties.Aura.Resources.Toast_USBDeletedFromWhitelistSuccessfully);
            }
            else
            {
                _messageToastService.Show(Localization.Properties.Aura.Resources.Toast_UnableToDeleteUSB, true);
            }

            // Reloads after success and after failure, so the list and IsEmpty follow what the
            // service now holds rather than what was on screen.
            await LoadAllSettingsDataAsync().ConfigureAwait(false);
        }
        
        private async Task AddUSBExecuteAsync()
        {
            try
            {
                // Only ServiceCommunicationException is caught here; it is logged with the target
                // action and shown as a toast.
                await _workflowDataAcceptor.SubmitAsync(WorkflowData.From(this) with { Action = USBWorkflowActions.OpenAddWhiteListPage });
            }
            catch (ServiceCommunicationException serviceCommunicationException)
            {
                _logger.Error(serviceCommunicationException, $"The service could not open the {USBWorkflowActions.OpenAddWhiteListPage} page: {serviceCommunicationException.Message}");
                _messageToastService.Show(Localization.Properties.Aura.Resources.Toast_FailedToOpenUSBWhitelist, true);
            }
        }
        private async Task LoadAllSettingsDataAsync()
        {
            try
            {
                // Used both at construction and after each delete.
                var response = await _usbManager.GetWhitelistedUsbAsync().ConfigureAwait(false);

                // A null response leaves the current list untouched but marks the page as empty.
                if (response is not null)
                {
                    _whitelistedUsbEntities.Clear();
                    foreach (var details in response.Elements)
                    {
                        _whitelistedUsbEntities.Add(details);
                    }
                    // Derived from the refilled list: zero elements gives true, and any element
                    // gives false.
                    IsEmpty = _whitelistedUsbEntities.Count==0;
                }
                else
                {
                    IsEmpty = true;
                }
            }
            catch (ServiceCommunicationException serviceCommunicationException)
            {
                // After a communication error the list and IsEmpty keep their previous values and
                // only the toast tells the user.
                _logger.Error(serviceCommunicationException, $"Load whitelist USB error");
                _messageToastService.Show(Localization.Properties.Aura.Resources.Toast_FailedToLoadUSBSettings, true);
            }
        }  
    }

}
