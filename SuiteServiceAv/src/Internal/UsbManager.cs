/*
 * Connects the engine's USB control to the service. Engine USB scan notifications become a current
 * status item plus USBScanEvent, and for any action other than Blocked a drive scan is started or
 * scheduled. Settings and device lists are converted between the engine's types and the service's
 * types. The engine's whitelist is kept in step with a requested list and with a temporary list
 * that this manager tracks. Initialize must run before any notifications are handled. Dispose
 * unsubscribes the engine-state handler and clears the temporary whitelist under the same lock
 * that updates use.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Common.Extensions;
using Foundation.Composition;
using Microsoft.Extensions.Logging;
using Calvotor.Abstractions.Engine;
using Calvotor.Abstractions.OnDemandScan;
using Calvotor.Abstractions.OnUsbScan;
using Calvotor.Aura.Communicator.Communication.Models;
using Calvotor.Aura.UsbManager;
using Suite.Common.Av;
using Suite.Common.Av.Communication;
using Suite.Common.Scheduling;
using Suite.Service.ServiceProcess;
using USBScanActionStatus = Suite.Common.Av.Communication.USBScanActionStatus;

namespace Suite.Service.Av.Internal
{
    internal sealed class UsbManager : IUsbManager, IInitializable, IDisposable
    {
        private readonly IUsbManagerControl _UsbManagerControl;
        private readonly ILogger _logger;
        private readonly IUSBScanManager _UsbScanManager;
        private readonly IUSBScanUIEvents _serviceUsbEvents;
        private readonly IScanEvents _scanEvents;
        private readonly IScanControls _scanControls;
        private readonly IScanScheduler _scanScheduler;
        private readonly IOnDemandScanStateProvider _onDemandScanStateProvider;
        private readonly IEngineManager _engineManager;
        private readonly object _temporaryWhitelistLock = new object();
        /// <summary>
        /// The status and drive from the last notification. It is replaced before each USBScanEvent
        /// is raised, and listeners read it back through Item.
        /// </summary>
        private USBScanElements _UsbScanElements;
        /// <summary>
        /// The devices whitelisted for this run of the service only; they leave the engine's
        /// whitelist again when the list changes or the engine stops, while it can still be called.
        /// </summary>
        private IReadOnlyCollection<USBElements> _temporaryWhitelist = Array.Empty<USBElements>();
        /// <summary>
        /// Raised with EventArgs.Empty, so handlers get the status and drive only by reading Item
        /// after the event.
        /// </summary>
        public event EventHandler USBScanEvent;

        /// <summary>
        /// Only stores collaborators; no handler is attached until Initialize runs.
        /// </summary>
        public UsbManager(ILogger<UsbManager> logger, IUsbManagerControl usbManagerControl,
            IUSBScanUIEvents serviceUsbEvents, IScanControls scanControls, IScanEvents scanEvents, IScanScheduler scanScheduler,
            IOnDemandScanStateProvider onDemandScanStateProvider, IUSBScanManager usbScanManager, IEngineManager engineManager)
        {
            Check.NotNull(logger, nameof(logger));
            Check.NotNull(usbManagerControl, nameof(usbManagerControl));
            Check.NotNull(usbScanManager, nameof(usbScanManager));
            Check.NotNull(serviceUsbEvents, nameof(serviceUsbEvents));
            Check.NotNull(scanScheduler, nameof(scanScheduler));
            Check.NotNull(scanEvents, nameof(scanEvents));
            Check.NotNull(onDemandScanStateProvider, nameof(onDemandScanStateProvider));
            Check.NotNull(engineManager, nameof(engineManager));

            _logger = logger;
            _UsbManagerControl = usbManagerControl;
            _UsbScanManager = usbScanManager;
            _serviceUsbEvents = serviceUsbEvents;
            _scanControls = scanControls;
            _scanScheduler = scanScheduler;
            _scanEvents = scanEvents;
            _onDemandScanStateProvider = onDemandScanStateProvider;
            _engineManager = engineManager;
        }

        public USBScanElements Item => _UsbScanElements;

        /// <summary>
        /// Attaches handlers for engine scan data, scan starts and engine state changes; each call
        /// adds them again, so each event would then reach a handler once per call.
        /// </summary>
        public void Initialize()
        {
            _logger.LogInformation("Initialize called");
            _UsbScanManager.USBScanDataReceived += USBManager_USBScanDataReceived;
            _scanEvents.Started += HandleScanStarted;
            _engineManager.StateChanged += HandleEngineStateChanged;
            _logger.LogInformation("Initialize exited");
        }

        private void USBManager_USBScanDataReceived(object sender, ValueEventArgs<USBScanActionData> e)
        {
            _logger.LogInformation("USBManager_USBScanDataReceived called navveb {0} and Ground : {1} ", e.Value.USBAction, e.Value.Drive);

            var usbSettingsStatus = e.Value.USBAction;
            // Fixed to Error; it is what listeners see for any action other than Blocked until
            // StartScanAndSchedule may publish the real action.
            var scanningStatus = USBScanActionStatus.Error;
            var driveName = e.Value.Drive;


            // A blocked drive is only reported, with its Blocked status, and no scan is started or
            // scheduled for it.
            if (usbSettingsStatus == USBScanActionStatus.Blocked)
            {

                _UsbScanElements = new USBScanElements(usbSettingsStatus, driveName);
                USBScanEvent?.Invoke(this, EventArgs.Empty);
        
                _logger.LogInformation("approved but usb attached is updated with {0}",driveName);
            }
            else
            {
                // Any other action is first published with the Error status, then passed on as a
                // one-drive list so StartScanAndSchedule can index drive[0].
                _UsbScanElements = new USBScanElements(scanningStatus, driveName);
                USBScanEvent?.Invoke(this, EventArgs.Empty);
            
                StartScanAndSchedule(new List<string> { driveName }, usbSettingsStatus);
            }
        }

        private void HandleScanStarted(object sender, ValueEventArgs<ScanInfo> e)
        {
            _logger.LogInformation("HandleScanStarted with reason {0}", e.Value.ActionMetadata.Reason);

            // Only scans started with the USB reason open the USB scan UI; StartScanAndSchedule
            // starts and schedules its scans with that reason.
            if (e.Value.ActionMetadata.Reason == AntivirusReason.USB)
            {
                _serviceUsbEvents.ShowUSBScanUIIfClosed();
                _logger.LogInformation("Scan with USBActionData");
            }
        }

        private void StartScanAndSchedule(List<string> drive, USBScanActionStatus usbAction)
        {
            _logger.LogInformation("StartScanAndSchedule with drive  {0},AVCommunicationUSBActionStatus {1}", drive, usbAction);

            // When the on-demand scan state is anything but its default value, the drive is not
            // scanned at once but scheduled to run once at the current time; the item is
            // republished with the original action for the first drive.
            if (_onDemandScanStateProvider.State != default(AvOnDemandScanState))
            {

                _UsbScanElements = new USBScanElements(usbAction, drive[0]);
                USBScanEvent?.Invoke(this, EventArgs.Empty);

                _scanScheduler.Schedule(OnDemandScanType.UsbDriveScan, drive, AntivirusReason.USB,
                        ScheduleRule.Once(DateTimeOffset.Now));
                
                _logger.LogInformation("OnDemandScanState.Stopping approved but Scan with name {0}", drive);
            }
            else
            {
                // Otherwise the scan starts immediately. The returned task is not awaited, so this
                // method returns without waiting on the scan.
                _scanControls.StartScanAsync(OnDemandScanType.UsbDriveScan, drive.ToArray(), new ScanActionMetadata(AntivirusReason.USB));
                _logger.LogInformation("Scan with name {0}", drive);
            }



        }

        /// <summary>
        /// Converts the service setting to the engine's field names and hands it to the engine in
        /// one call.
        /// </summary>
        public void SaveUsbSetting(UsbSettingElements element)
        {
            _logger.LogInformation("SaveUsbSetting called with {0}", element);
            var usbManager = UsbManagerData(element);
            _UsbManagerControl.SetUsbSetting(usbManager);
            _logger.LogInformation("SaveUsbSetting exited");
        }

        /// <summary>
        /// Reads the engine's setting and maps it back field for field, the reverse of
        /// SaveUsbSetting.
        /// </summary>
        public UsbSettingElements GetUsbSettingFromEngine()
        {
            _logger.LogInformation("GetUsbSettingFromEngine called");
            var usbManager = _UsbManagerControl.GetUsbSetting();
            var setting = UsbSetting(usbManager);
            _logger.LogInformation("GetUsbSettingFromEngine with {0}", setting);
            return setting;
        }

        public ReadOnlyCollection<USBElements> GetAttachedUSBFromEngine()
        {
            _logger.LogInformation("GetAttachedUSBFromEngine called");
            // Each engine device becomes a USBElements of drive and serial. The list is copied, so
            // the returned read-only wrapper is a snapshot that later engine changes do not alter.
            var engineAttachedUsbs = _UsbManagerControl.GetAttachedUSB().Select(item => USBAttached(item)).ToList();
            var readOnlyUsbList = new ReadOnlyCollection<USBElements>(engineAttachedUsbs);
            _logger.LogInformation("GetAttachedUSBFromEngine with {length} USB", readOnlyUsbList);
            return readOnlyUsbList;
        }

        public ReadOnlyCollection<USBElements> GetWhitelistedUSBFromEngine()
        {
            _logger.LogInformation("GetWhitelistedUSBFromEngine called");
            var whitelistedUsbs = _UsbManagerControl.GetWhitelistedUSB().Select(item => USBAttached(item)).ToList();
            var readOnlyWhitelistUsbList = new ReadOnlyCollection<USBElements>(whitelistedUsbs);
            _logger.LogInformation("GetWhitelistedUSBFromEngine with {length} USB", readOnlyWhitelistUsbList);
            return readOnlyWhitelistUsbList;
        }

        /// <summary>
        /// The device and its display name go to the engine separately. The update methods here
        /// pass the device's own drive as the name.
        /// </summary>
        public void SetUsbWhitelist(USBElements element, string usbName)
        {
            _logger.LogInformation("SetUsbWhitelist called with {0}", element, usbName);
            var usbManager = WhitelistedUsb(element);
            _UsbManagerControl.SetUsbWhitelist(usbManager, usbName);
            _logger.LogInformation("SetUsbWhitelist with {0}", element, usbName);
        }

        /// <summary>
        /// The whole set is converted to an array and deleted in one engine call. The callers in
        /// this class pass the set's own Count.
        /// </summary>
        public void DeleteUsbWhitelist(ObservableCollection<USBElements> deleteUsb, int count)
        {
            _logger.LogInformation("DeleteUsbWhitelist called with {0} & Count {1}", deleteUsb, count);
            var usbManager = WhitelistedUsbs(deleteUsb);
            _UsbManagerControl.DeleteUsbWhitelist(usbManager, count);
            _logger.LogInformation("DeleteUsbWhitelist exited with {0} & Count {1}", deleteUsb, count);
        }


        /// <summary>
        /// Identical to SaveUsbSetting.
        /// </summary>
        public void UpdateUsbSetting(UsbSettingElements element)
        {
            SaveUsbSetting(element);
        }

        /// <summary>
        /// Makes the engine's whitelist hold exactly the given devices, each named by its drive.
        /// </summary>
        public void UpdateWhitelistedUSB(IReadOnlyCollection<USBElements> whitelistedUsb)
        {
            Check.NotNull(whitelistedUsb, nameof(whitelistedUsb));

            // The engine list is read once, and both differences are taken against it. Example:
            // engine {A,B}, request {B,C}: A is deleted in one call, C is set, and B is left
            // untouched. Deletes run before adds.
            var current = GetWhitelistedUSBFromEngine();
            var removed = new ObservableCollection<USBElements>(current.Where(device => !whitelistedUsb.Any(x => IsSameDevice(x, device))));
            if (removed.Count > 0)
            {
                DeleteUsbWhitelist(removed, removed.Count);
            }

            foreach (var item in whitelistedUsb.Where(x => !current.Any(device => IsSameDevice(x, device))))
            {
                SetUsbWhitelist(item, item.USBDrive);
            }
        }

        /// <summary>
        /// Whitelists the given devices until the list changes again or the service stops; devices
        /// the user whitelisted for good are left as they are.
        /// </summary>
        public void UpdateTemporaryUsbWhitelist(IReadOnlyCollection<USBElements> temporaryList)
        {
            // The lock keeps this update from interleaving with clearing on engine stop or
            // Dispose, which also read and replace _temporaryWhitelist.
            Check.NotNull(temporaryList, nameof(temporaryList));

            lock (_temporaryWhitelistLock)
            {
                // Drops earlier temporary devices that are no longer requested, before the engine
                // list is read, so the read reflects that removal.
                RemoveTemporaryWhitelist(temporaryList);

                var current = GetWhitelistedUSBFromEngine();
                // Only devices not already on the engine list are added and recorded. Example:
                // temporary {A}, engine {A,P}, new request {P,C}: A is deleted, P stays as it was,
                // C is set, and the record becomes {C}.
                var added = temporaryList.Where(x => !current.Any(device => IsSameDevice(x, device))).ToArray();
                foreach (var item in added)
                {
                    SetUsbWhitelist(item, item.USBDrive);
                }

                _temporaryWhitelist = added;
            }
        }

        /// <summary>
        /// The state handler is detached before clearing. If the engine already began
        /// uninitializing, the record is empty and clearing makes no engine call.
        /// </summary>
        public void Dispose()
        {
            _engineManager.StateChanged -= HandleEngineStateChanged;
            ClearTemporaryWhitelist();
        }

        /// <summary>
        /// The module stops the engine before its container disposes this manager, and the engine
        /// cannot be called once stopped: the temporary whitelist goes as the engine begins to stop.
        /// </summary>
        private void HandleEngineStateChanged(object sender, ValueChangedEventArgs<EngineState> e)
        {
            if (e.Value == EngineState.Uninitializing)
            {
                ClearTemporaryWhitelist();
            }
        }

        /// <summary>
        /// An empty kept set makes every recorded device count as removed. A second call finds the
        /// record empty and calls the engine nowhere.
        /// </summary>
        private void ClearTemporaryWhitelist()
        {
            lock (_temporaryWhitelistLock)
            {
                RemoveTemporaryWhitelist(Array.Empty<USBElements>());
                _temporaryWhitelist = Array.Empty<USBElements>();
            }
        }

        private void RemoveTemporaryWhitelist(IReadOnlyCollection<USBElements> kept)
        {
            // Recorded temporary devices with no match in kept, compared by serial and drive.
            var removed = new ObservableCollection<USBElements>(_temporaryWhitelist.Where(x => !kept.Any(device => IsSameDevice(x, device))));
            if (removed.Count > 0)
            {
                DeleteUsbWhitelist(removed, removed.Count);
            }
        }

        /// <summary>
        /// Both serial number and drive must match, ignoring case, so the same serial on another
        /// drive counts as a different device. Two null values compare equal.
        /// </summary>
        private static bool IsSameDevice(USBElements a, USBElements b)
        {
            return string.Equals(a.USBSerialNumber, b.USBSerialNumber, StringComparison.OrdinalIgnoreCase)
                && string.Equals(a.USBDrive, b.USBDrive, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Runs synchronously and returns the engine's count unchanged.
        /// </summary>
        public int GetUnfilteredAttachedUsbsCountAsync()
        {
            _logger.LogInformation($"GetUnfilteredAttachedUsbsCountAsync called");
            var attachedUsbsCount = _UsbManagerControl.GetUnfilteredAttachedUsbsCount();
            _logger.LogInformation("GetUnfilteredAttachedUsbsCountAsync exited with {0}", attachedUsbsCount);
            return attachedUsbsCount;
        }
        

        // Mapping the setting values with US UsbManager setting.
        private static USBManagerData UsbManagerData(UsbSettingElements element)
        {
            // Property names differ between the two types (Read to ReadBlock, Write to WriteBlock,
            // Execute to ExecuteBlock, ScanRemovableChecked to ScanRemovable), so a new setting
            // must be added here and in UsbSetting.
            return new USBManagerData
            {
                ScanRemovable = element.ScanRemovableChecked,
                AutoManualScan = element.AutoManualScan,
                TotalBlock = element.TotalBlock,
                ReadBlock = element.Read,
                ActivityLog = element.ActivityLog,
                AutoRunINFBlock = element.AutorunInfBlock,
                WriteBlock = element.Write,
                ExecuteBlock = element.Execute,
                USBWhiteList = element.UsbWhitelist
            };
        }

        private static UsbSettingElements UsbSetting(USBManagerData usbManager)
        {
            // Arguments are positional, so their order must follow the UsbSettingElements
            // constructor; swapping two booleans would compile unnoticed.
            return new UsbSettingElements(usbManager.ScanRemovable, usbManager.AutoManualScan, usbManager.TotalBlock, usbManager.ReadBlock, usbManager.ActivityLog,
                    usbManager.AutoRunINFBlock, usbManager.WriteBlock, usbManager.ExecuteBlock, usbManager.USBWhiteList);
        }

        private static USBElements USBAttached(USBDeviceData usbManager)
        {
            // Keeps only drive and serial, the same two fields IsSameDevice compares.
            return new USBElements(usbManager.USBDrive, usbManager.USBSerialNumber);
        }

        private static USBDeviceData WhitelistedUsb(USBElements usbSetting)
        {
            return new USBDeviceData(usbSetting.USBDrive, usbSetting.USBSerialNumber);
        }

        private static USBDeviceData[] WhitelistedUsbs(ObservableCollection<USBElements> usbSetting)
        {
            // Same conversion as WhitelistedUsb, applied to each element, for the single delete
            // call.
            return usbSetting.Select(usbAttached => new USBDeviceData(usbAttached.USBDrive, usbAttached.USBSerialNumber)).ToArray();
        }
    }
}
