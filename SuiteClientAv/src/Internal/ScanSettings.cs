/*
 * Keeps the antivirus scan settings for the client, stores most of them as named values in a data
 * container and sends four after-scan flags to the service. The three scan-location lists are
 * observable lists, each mirrored into a stored string array: the arrays seed the lists in
 * Initialize, and every edit writes the whole list back. Setting ScheduleClean, LogOffAfterScan,
 * ShutdownAfterScheduleScan or a changed ShutdownAfterScan sends an UpdateAvSettingsCommand.
 * Initialize must run before the lists show stored entries; it registers a refresh from the
 * service, and Dispose releases that registration.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Common.Collections;
using Foundation.Common.Extensions;
using Foundation.Common.Data;
using Foundation.Common.Data.Persistence;
using Foundation.Composition;
using Foundation.Composition.Extensibility;
using Foundation.Rpc.Client;
using Suite.Client.Av.Communication;
using Suite.Client.Communication;
using Suite.Common.Av;
using Suite.Common.Av.Communication.Commands;
using Suite.Common.Av.Communication.Queries;

namespace Suite.Client.Av.Internal
{
    internal sealed class ScanSettings : NotifyPropertyChanged, IScanSettings, IDisposable
    {
        /// <summary>
        /// Held only in memory, unlike the other settings, so it starts false on each construction
        /// until UpdateScanSettings reads it from the service.
        /// </summary>
        private bool _shutdownAfterScan;
        private readonly IServiceManagement _service;
        private readonly ICommunicationInvalidatedActions _communicationInvalidatedActions;
        /// <summary>
        /// Holds the registration made in Initialize so that Dispose can release it.
        /// </summary>
        private readonly DisposableBag _bag = new DisposableBag(1);
        private readonly ObservableList<string> _customScanLocations = new ObservableList<string>();
        private readonly Valuable<string[]> _customLocationsData;
        private readonly ObservableList<string> _fullScanLocations = new ObservableList<string>();
        private readonly Valuable<string[]> _fullLocationsData;
        private readonly ObservableList<string> _scheduleScanLocations = new ObservableList<string>();
        private readonly Valuable<string[]> _scheduleLocationsData;
        private readonly Valuable<DateTime> _scheduleDaily;
        private readonly Valuable<int> _scheduleWeekly;
        private readonly Valuable<DateTime> _scheduleWeeklyHour;
        private readonly Valuable<int> _scheduleHourly;
        private readonly Valuable<int> _minuteTime;
        private readonly Valuable<int> _scanType;
        private readonly Valuable<int> _scheduleScanType;
        private readonly Valuable<bool> _signOutChecked;
        private readonly Valuable<bool> _logOnlyChecked;
        private readonly Valuable<bool> _cleanChecked;
        private readonly Valuable<bool> _onlyWhenIdleMode;
        private readonly Valuable<ScanTime> _scheduleTypeSelectMode;
        private readonly Valuable<bool> _isScheduled;
        private readonly Valuable<bool> _shutdownOnScheduleScan;
        private readonly Valuable<bool> _logOffAfterScan;

        public ScanSettings(IDataContainer dataContainer, IServiceManagement serviceManagement,
                            ICommunicationInvalidatedActions communicationInvalidatedActions)
        {
            Check.NotNull(dataContainer, nameof(dataContainer));
            Check.NotNull(serviceManagement, nameof(serviceManagement));
            Check.NotNull(communicationInvalidatedActions, nameof(communicationInvalidatedActions));

            _service = serviceManagement;
            _communicationInvalidatedActions = communicationInvalidatedActions;
            // Each key is the field name taken through nameof, so renaming a field changes its
            // storage key and the value stored under the old name is no longer read. The second
            // argument is the default; DateTime.Now is taken at construction time.
            _customLocationsData = dataContainer.CreateValuable(nameof(_customLocationsData), Array.Empty<string>());
            _fullLocationsData = dataContainer.CreateValuable(nameof(_fullLocationsData), Array.Empty<string>());
            _scheduleLocationsData = dataContainer.CreateValuable(nameof(_scheduleLocationsData), Array.Empty<string>());
            _scheduleDaily = dataContainer.CreateValuable(nameof(_scheduleDaily), DateTime.Now);
            _scheduleWeekly = dataContainer.CreateValuable(nameof(_scheduleWeekly), 0);
            _scheduleWeeklyHour = dataContainer.CreateValuable(nameof(_scheduleWeeklyHour), DateTime.Now);
            _scheduleHourly = dataContainer.CreateValuable(nameof(_scheduleHourly), 1);
            _minuteTime = dataContainer.CreateValuable(nameof(_minuteTime), 10);
            _scheduleScanType = dataContainer.CreateValuable(nameof(_scheduleScanType), 0);
            _signOutChecked = dataContainer.CreateValuable(nameof(_signOutChecked), true);
            _logOnlyChecked = dataContainer.CreateValuable(nameof(_logOnlyChecked), true);
            _cleanChecked = dataContainer.CreateValuable(nameof(_cleanChecked), false);
            _isScheduled = dataContainer.CreateValuable(nameof(_isScheduled), false);
            _scheduleTypeSelectMode = dataContainer.CreateValuable(nameof(_scheduleTypeSelectMode), ScanTime.Daily);
            _scanType = dataContainer.CreateValuable(nameof(_scanType), 0);
            _onlyWhenIdleMode = dataContainer.CreateValuable(nameof(_onlyWhenIdleMode), false);
            _shutdownOnScheduleScan = dataContainer.CreateValuable(nameof(_shutdownOnScheduleScan), false);
            _logOffAfterScan = dataContainer.CreateValuable(nameof(_logOffAfterScan), false);
        }

        public OnDemandScanType ScanType
        {
            // The enum is stored as its int value, and the default 0 maps to whatever member of
            // OnDemandScanType has that value.
            get { return (OnDemandScanType) _scanType.Value; }
            set { _scanType.Value = (int) value; }
        }

        public OnDemandScanType ScheduleScanType
        {
            get { return (OnDemandScanType) _scheduleScanType.Value; }
            set { _scheduleScanType.Value = (int) value; }
        }

        public DateTime ScheduleDailyTime
        {
            get { return _scheduleDaily.Value; }
            set { _scheduleDaily.Value = value; }
        }

        public int ScheduleWeeklyTime
        {
            get { return _scheduleWeekly.Value; }
            set { _scheduleWeekly.Value = value; }
        }

        public DateTime ScheduleWeeklyHourTime
        {
            get { return _scheduleWeeklyHour.Value; }
            set { _scheduleWeeklyHour.Value = value; }
        }

        public int ScheduleHourlyTime
        {
            get { return _scheduleHourly.Value; }
            set { _scheduleHourly.Value = value; }
        }

        public int ScheduleMinuteTime
        {
            get { return _minuteTime.Value; }
            set { _minuteTime.Value = value; }
        }

        public bool ScheduleSignOut
        {
            get { return _signOutChecked.Value; }
            set { _signOutChecked.Value = value; }
        }

        public bool ScheduleLogOnly
        {
            get { return _logOnlyChecked.Value; }
            set { _logOnlyChecked.Value = value; }
        }

        public bool ScheduleClean
        {
            get { return _cleanChecked.Value; }
            set
            {
                _cleanChecked.Value = value;
                // Sent on every assignment, even when the value does not change; a failed send
                // leaves the stored value in place.
                TryUpdateSettings();
            }
        }

        public bool IsScheduled
        {
            get { return _isScheduled.Value; }
            set { _isScheduled.Value = value; }
        }

        public ScanTime ScheduleTimeMode
        {
            get { return _scheduleTypeSelectMode.Value; }
            set { _scheduleTypeSelectMode.Value = value; }
        }

        public bool LogOffAfterScan
        {
            get { return _logOffAfterScan.Value; }
            set
            {
                _logOffAfterScan.Value = value;
                TryUpdateSettings();
            }
        }

        public bool ShutdownAfterScan
        {
            get { return _shutdownAfterScan; }
            set
            {
                // Unlike the other pushing setters, this one sends the command only when
                // SetProperty returns true, so assigning the current value sends nothing.
                if (SetProperty(ref _shutdownAfterScan, value))
                {
                    TryUpdateSettings();
                }
            }
        }

        public bool ShutdownAfterScheduleScan
        {
            get { return _shutdownOnScheduleScan.Value; }
            set
            {
                _shutdownOnScheduleScan.Value = value;
                TryUpdateSettings();
            }
        }

        /// <summary>
        /// Exposed read-only, so callers change the list only through the add, remove and set
        /// methods, which keep the stored array in step.
        /// </summary>
        public IObservableReadOnlyCollection<string> CustomScanLocations
        {
            get { return _customScanLocations; }
        }

        public IObservableReadOnlyCollection<string> FullScanLocations
        {
            get { return _fullScanLocations; }
        }

        public IObservableReadOnlyCollection<string> ScheduleScanLocations
        {
            get { return _scheduleScanLocations; }
        }

        /// <summary>
        /// Loads each list from its stored array, then registers UpdateScanSettings to run when AV
        /// communication is invalidated. Calling it twice adds a second registration to the bag.
        /// </summary>
        public void Initialize()
        {
            _fullScanLocations.Reset(_fullLocationsData.Value);
            _scheduleScanLocations.Reset(_scheduleLocationsData.Value);
            _customScanLocations.Reset(_customLocationsData.Value);
            // The callback reads the service's settings and runs the setters, so each refresh also
            // sends commands back to the service.
            _bag.Add(_communicationInvalidatedActions.RegisterAvAction(UpdateScanSettings));
        }

        /// <summary>
        /// Accepts only non-empty rooted paths, such as a drive-rooted path. The list is not
        /// checked for an existing entry, so the same path can be added twice and is stored twice.
        /// </summary>
        public void AddCustomScanLocation(string location)
        {
            Check.NotEmpty(location, nameof(location));
            Check.Condition(() => Path.IsPathRooted(location), "Location must have root");

            _customScanLocations.Add(location);
            UpdateCustomLocationsData();
        }

        /// <summary>
        /// A rooted path is not required here. The stored array is rewritten even if the list did
        /// not contain the location.
        /// </summary>
        public void RemoveCustomScanLocation(string location)
        {
            Check.NotEmpty(location, nameof(location));

            _customScanLocations.Remove(location);
            UpdateCustomLocationsData();
        }

        /// <summary>
        /// Every entry is checked before Reset, so a failing check stops before the list or its
        /// stored array changes. A null collection fails in the foreach, and an empty one clears
        /// the list and stores an empty array.
        /// </summary>
        public void SetFullScanLocations(ICollection<string> locations)
        {
            foreach (var scanLocation in locations)
            {
                Check.NotEmpty(scanLocation, nameof(scanLocation));
                Check.Condition(() => Path.IsPathRooted(scanLocation), "Location must have root");
            }

            _fullScanLocations.Reset(locations);
            UpdateFullLocationData();
        }

        public void SetScheduleScanLocations(ICollection<string> locations)
        {
            foreach (var scanLocation in locations)
            {
                Check.NotEmpty(scanLocation, nameof(scanLocation));
                Check.Condition(() => Path.IsPathRooted(scanLocation), "Location must have root");
            }

            _scheduleScanLocations.Reset(locations);
            UpdateScheduleLocationsData();
        }

        /// <summary>
        /// Writes a new array each time, which replaces the stored value rather than changing it in
        /// place.
        /// </summary>
        private void UpdateCustomLocationsData()
        {
            _customLocationsData.Value = _customScanLocations.ToArray();
        }

        private void UpdateFullLocationData()
        {
            _fullLocationsData.Value = _fullScanLocations.ToArray();
        }

        private void UpdateScheduleLocationsData()
        {
            _scheduleLocationsData.Value = _scheduleScanLocations.ToArray();
        }

        /// <summary>
        /// Sends the in-memory shutdown flag together with the three stored flags in one command. A
        /// ServiceCommunicationException is swallowed, so the local value stays even when the
        /// service is unreachable.
        /// </summary>
        private void TryUpdateSettings()
        {
            try
            {
                _service.Execute(new UpdateAvSettingsCommand(_shutdownAfterScan, _shutdownOnScheduleScan.Value,
                                                             _logOffAfterScan.Value, _cleanChecked.Value));
            }
            catch (ServiceCommunicationException)
            {
            }
        }

        /// <summary>
        /// Releases the registration made in Initialize; the data container values are left as they
        /// are.
        /// </summary>
        public void Dispose()
        {
            _bag.Dispose();
        }

        /// <summary>
        /// Reads the settings back from the service and assigns them through the public setters.
        /// ScheduleClean is not read back. Because of ConfigureAwait(false), the assignments and
        /// any PropertyChanged raised by ShutdownAfterScan may run on a thread other than the
        /// caller's.
        /// </summary>
        private async Task UpdateScanSettings()
        {
            try
            {
                var settings = await _service.RequestAsync(new AvSettingsQuery()).ConfigureAwait(false);

                // Each of these assignments goes through a setter that may call TryUpdateSettings,
                // so one refresh can send up to three commands carrying the values just received.
                ShutdownAfterScan = settings.ShutdownAfterScan;
                ShutdownAfterScheduleScan = settings.ShutdownAfterScheduleScan;
                LogOffAfterScan = settings.LogOffAfterScan;
            }
            catch (ServiceCommunicationException)
            {
            }
        }
    }
}
