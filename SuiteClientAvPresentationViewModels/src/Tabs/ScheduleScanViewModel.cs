/*
 * Backs the scheduled-scan tab. As the user changes frequency, time, scan type, drives and
 * after-scan action, it writes each change straight into the scan settings object. On start it
 * turns those settings into a schedule rule and sends it to the service; on cancel it sends a rule
 * that never fires, with no locations. IsApplyClicked mirrors the persisted IsScheduled flag and
 * is the shared switch: it locks the form and decides which of the start and cancel commands may
 * run. The next-run time comes from the local scheduler at construction, from the new rule after
 * starting, and from the service's scan history whenever a scan starts or completes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Common.Collections;
using Foundation.Common.Extensions;
using Foundation.Common.Reactive;
using Foundation.Rpc.Client;
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.ViewModels.Commands;
using Foundation.Sdk.Presentation.ViewModels.Navigation.Workflows;
using Microsoft.Win32;
using Suite.Client.Account;
using Suite.Client.Av;
using Suite.Client.Av.Presentation.ViewModels;
using Suite.Client.Av.Presentation.Workflows.Main;
using Suite.Client.Presentation.Workflows;
using Suite.Common.Av;
using Suite.Common.Av.Communication.Callbacks;
using Suite.Common.Av.Communication.Commands;
using Suite.Common.Av.Communication.Queries;
using Suite.Common.Av.Scan;
using Suite.Common.Scheduling;
using Suite.Client.Presentation.ViewModels.Toasts;
using static Suite.Client.Localization.LocalizedStrings.Antivirus;
using Antivirus = Suite.Client.Localization.LocalizedStrings.Antivirus;

namespace Suite.Client.Av.Presentation.ViewModels.Tabs;

internal sealed class ScheduleScanViewModel : ViewModel, IScheduleScanViewModel
{
    /// <summary>
    /// Whether this command and the cancel command can run depends only on IsApplyClicked, so they
    /// are mutually exclusive.
    /// </summary>
    private readonly AsyncCommand _startScheduleScanCommand;
    private readonly AsyncCommand _cancelScheduleScanCommand;
    private readonly IWorkflowDataAcceptor _workflowDataAcceptor;
    private readonly IScanSettings _scanSettings;
    private readonly IScanScheduler _scheduler;
    private readonly IDriveInstanceViewModelsFactory _driveInstanceViewModelsFactory;
    private readonly IServiceManagement _serviceManagement;
    private readonly IQuarantine _quarantine;
    private readonly IAuthStateService _authStateService;
    private readonly IMessageToastService _messageToastService;
    private readonly DisposableBag _subscriptions = new();
    private readonly ICurrentScanData _currentScanData;

    private ScanTime _scanTimeOption;
    private ScanType _selectedScanTypeAvailable;
    private bool _isFullScanVisible;
    private bool _selectAll;
    private DateTime? _nextScan;
    private string _hourText = string.Empty;
    private string _minuteText = string.Empty;
    private string _scanTimeValidationMessage = string.Empty;
    private string _scanDrivesValidationMessage = string.Empty;
    /// <summary>
    /// Starts as an empty list and is replaced, not filled, by OnInitialize once the drive view
    /// models exist.
    /// </summary>
    private ObservableList<IDriveInstanceViewModel> _driveEntityList = new ObservableList<IDriveInstanceViewModel>();
    private AfterScanAction _afterScanAction;
    private ScanTime _scanFreq;
    /// <summary>
    /// Follows IsApplyClicked, so the form is locked while a schedule is active.
    /// </summary>
    private bool _isFreezed;

    /// <summary>
    /// Interval choices: 10 to 60 minutes in steps of 10, and 1 to 24 hours.
    /// </summary>
    private List<int> _minuteOptions = new() { 10, 20, 30, 40, 50, 60 };
    private List<int> _hourOptions = Enumerable.Range(1, 24).ToList();

    private readonly IQuickScanViewModel _quickScanViewModel;
    private readonly IFullScanViewModel _fullScanViewModel;

    public ScheduleScanViewModel(
        IQuarantine quarantine,
        IWorkflowDataAcceptor workflowDataAcceptor,
        IScanSettings scanSettings,
        IScanReportPreviewViewModelFactory scanReportPreviewViewModelFactory,
        IQuickScanViewModel quickScanViewModel,
        IFullScanViewModel fullScanViewModel,
        IScanScheduler scanScheduler,
        ICurrentScanData currentScanData,
        IDriveInstanceViewModelsFactory driveInstanceViewModelsFactory,
        IServiceManagement serviceManagement,
        IAuthStateService authStateService,
        ICallbackObservable callbackObservable,
        IMessageToastService messageToastService)
    {
        Check.NotNull(quarantine);
        Check.NotNull(authStateService);
        Check.NotNull(driveInstanceViewModelsFactory);
        Check.NotNull(serviceManagement);
        Check.NotNull(workflowDataAcceptor);
        Check.NotNull(scanSettings);
        Check.NotNull(scanReportPreviewViewModelFactory);
        Check.NotNull(quickScanViewModel);
        Check.NotNull(fullScanViewModel);
        Check.NotNull(callbackObservable);
        Check.NotNull(messageToastService);

        _startScheduleScanCommand = new AsyncCommand(StartScheduleScanAsync, CanStartSchedule);
        _cancelScheduleScanCommand = new AsyncCommand(CancelScheduleScanAsync, CanCancelSchedule);

        _authStateService = authStateService;
        _quarantine = quarantine;
        _serviceManagement = serviceManagement;
        _workflowDataAcceptor = workflowDataAcceptor;
        _scanSettings = scanSettings;
        _scheduler = scanScheduler;
        _currentScanData = currentScanData;
        _messageToastService = messageToastService;
        _driveInstanceViewModelsFactory = driveInstanceViewModelsFactory;

        _quickScanViewModel = quickScanViewModel;
        _fullScanViewModel = fullScanViewModel;

        // If both flags are stored, the second check wins and Shutdown is kept. The
        // AfterScanAction setter then writes both flags back, so only the shutdown flag stays
        // true.
        if (_scanSettings.LogOffAfterScan)
        {
            AfterScanAction = AfterScanAction.LogOff;
        }

        if (_scanSettings.ShutdownAfterScheduleScan)
        {
            AfterScanAction = AfterScanAction.Shutdown;
        }

        // Runs before the text fields and callbacks are set up. It only acts when the persisted
        // IsScheduled flag, read through IsApplyClicked, is true.
        SetNextScheduledScanDate();

        // Scans the service reports as started or completed reload the next-run time on a
        // thread-pool thread, off the UI thread.
        _subscriptions.Add(callbackObservable
            .GetObservable<ScanCallback>()
            .Where(static callback => callback.Type is ScanCallbackType.Start or ScanCallbackType.Completed)
            .Subscribe(callback => { _ = Task.Run(async () => { await ReloadScheduleInformationAsync().ConfigureAwait(false); }); }));

        _messageToastService = messageToastService;

        // These go through the validating setters. A stored hourly value of 0 therefore leaves
        // HourText empty and writes 0 back to the settings; the same happens for a stored minute
        // value of 0 or above 60.
        HourText = _scanSettings.ScheduleHourlyTime.ToString(CultureInfo.InvariantCulture);
        MinutesText = _scanSettings.ScheduleMinuteTime.ToString(CultureInfo.InvariantCulture);
        ScanFreq = _scanSettings.ScheduleTimeMode;
        IsFreezed = _scanSettings.IsScheduled;

        // A schedule saved earlier is cancelled when the subscription is no longer active.
        // IsApplyClicked is true at this point, so the cancel command's can-execute check passes.
        if (scanSettings.IsScheduled && !_authStateService.AuthState.Subscription.IsActive)
        {
            CancelScheduleCommand.Execute(null);
        }
    }

    public string Header => AntivirusTabHeaderTitle;

    public ScanTime ScanTimeOption
    {
        get
        {
            return _scanTimeOption;
        }
        private set
        {
            SetProperty(ref _scanTimeOption, value);
        }
    }

    public ScanType SelectedScanTypeAvailable
    {
        get
        {
            return _selectedScanTypeAvailable;
        }
        private set
        {
            SetProperty(ref _selectedScanTypeAvailable, value);
        }
    }

    public bool IsFullScanVisible
    {
        get
        {
            return _isFullScanVisible;
        }
        private set
        {
            SetProperty(ref _isFullScanVisible, value);
        }
    }

    public DateTime? NextScan
    {
        get
        {
            return _nextScan;
        }
        // Setting NextScan also refreshes NextScanText, because the text is computed from it.
        private set
        {
            SetProperty(ref _nextScan, value);
            RaisePropertyChanged(nameof(NextScanText));
        }
    }

    /// <summary>
    /// Formats the date with the short date pattern and the time with the long time pattern of the
    /// registry locale, for example "05/03/2024 14:30:00" under an en-GB locale. It is empty while
    /// no next run is known.
    /// </summary>
    public string NextScanText
    {
        get
        {
            if (NextScan.HasValue)
            {
                string nextScanDateText = NextScan.Value.ToString("d", GetCulture());
                string nextScanTimeString = NextScan.Value.ToString("T", GetCulture());

                return $"{nextScanDateText} {nextScanTimeString}";
            }

            return string.Empty;
        }
    }

    public bool SelectAll
    {
        get
        {
            return _selectAll;
        }
        // Changes every drive's IsSelected first and only then stores and reports the new flag.
        set
        {
            if (value)
            {
                SelectAllEntity();
            }
            else
            {
                DeselectAllEntity();
            }

            RaisePropertySet(value);
            _selectAll = value;
        }
    }

    public bool SelectedScanType
    {
        // Reading this property has side effects: it updates IsFullScanVisible, and for a quick
        // scan it clears the drive validation message. Anything that reads ScanTypeLabel triggers
        // them too.
        get
        {
            if (_scanSettings.ScheduleScanType == OnDemandScanType.Full)
            {
                IsFullScanVisible = true;
                return true;
            }

            ScanDrivesValidationMessage = string.Empty;
            IsFullScanVisible = false;
            return false;
        }
        set
        {
            // Writes the scan type into the settings at once and refreshes the label that names
            // it.
            if (value)
            {
                _scanSettings.ScheduleScanType = OnDemandScanType.Full;
                IsFullScanVisible = true;
            }
            else
            {
                _scanSettings.ScheduleScanType = OnDemandScanType.Quick;
                IsFullScanVisible = false;
            }

            RaisePropertySet(value);
            RaisePropertyChanged(nameof(ScanTypeLabel));
        }
    }

    public DateTime ScanTime
    {
        // Only the hour, minute and second of this value are used: in the daily rule's first run
        // and, as a short time, in the label.
        get
        {
            return _scanSettings.ScheduleDailyTime;
        }
        set
        {
            RaisePropertySet(value);
            _scanSettings.ScheduleDailyTime = value;
            RaisePropertyChanged(nameof(ScanTimeLabel));
        }
    }

    public DateTime WeeklyScanTime
    {
        get
        {
            return _scanSettings.ScheduleWeeklyHourTime;
        }
        set
        {
            RaisePropertySet(value);
            _scanSettings.ScheduleWeeklyHourTime = value;
            RaisePropertyChanged(nameof(ScanTimeLabel));
        }
    }

    /// <summary>
    /// Weekday index as stored in the settings. The label maps 0 to Monday through 5 to Saturday,
    /// and 6 to Sunday.
    /// </summary>
    public int Week
    {
        get
        {
            return _scanSettings.ScheduleWeeklyTime;
        }
        set
        {
            RaisePropertySet(value);
            _scanSettings.ScheduleWeeklyTime = value;
            RaisePropertyChanged(nameof(ScanTimeLabel));
        }
    }

    public string HourText
    {
        get
        {
            return _hourText;
        }
        // Parsed values of 0 or above 24 return early: the settings get 0, and the text and labels
        // keep their previous state. Text that does not parse, such as "" or "abc", is stored as
        // typed, and the settings get 0 because TryParse leaves hour at 0. A value such as "3" is
        // stored, written to the settings, and clears the time validation message.
        set
        {
            if (int.TryParse(value, out var hour))
            {
                if (hour > 24 || hour == 0)
                {
                    _scanSettings.ScheduleHourlyTime = 0;
                    return;
                }
            }

            SetProperty(ref _hourText, value);
            _scanSettings.ScheduleHourlyTime = hour;
            RaisePropertyChanged(nameof(ScanTimeLabel));
            RaisePropertyChanged(nameof(NextScanText));
            ScanTimeValidationMessage = string.Empty;
        }
    }

    /// <summary>
    /// Returns 0 whenever HourText does not parse, which StartScheduleScanAsync treats as "not
    /// set".
    /// </summary>
    public int Hour
    {
        get
        {
            var isParsed = int.TryParse(HourText, out var hour);
            return isParsed
                ? hour
                : 0;
        }
    }

    public int Minutes
    {
        get
        {
            var isParsed = int.TryParse(MinutesText, out var minutes);
            return isParsed
                ? minutes
                : 0;
        }
    }

    public string MinutesText
    {
        get
        {
            return _minuteText;
        }
        // Same rules as HourText, with 60 as the upper limit. For example, "75" writes 0 to the
        // settings and returns, while "15" is accepted.
        set
        {
            if (int.TryParse(value, out var minutes))
            {
                if (minutes > 60 || minutes == 0)
                {
                    _scanSettings.ScheduleMinuteTime = 0;
                    return;
                }
            }

            SetProperty(ref _minuteText, value);
            _scanSettings.ScheduleMinuteTime = minutes;
            RaisePropertyChanged(nameof(ScanTimeLabel));
            RaisePropertyChanged(nameof(NextScanText));
            ScanTimeValidationMessage = string.Empty;
        }
    }

    public bool IsAfterScanIsComplete
    {
        get
        {
            return _scanSettings.ShutdownAfterScheduleScan;
        }
        // Turning this on also routes through AfterScanAction, which clears the log-off flag.
        // Turning it off clears only the shutdown flag and leaves AfterScanAction unchanged.
        set
        {
            RaisePropertySet(value);
            _scanSettings.ShutdownAfterScheduleScan = value;
            if (value)
            {
                AfterScanAction = AfterScanAction.Shutdown;
            }
        }
    }

    public bool IsLogOffAfterScan
    {
        get
        {
            return _scanSettings.LogOffAfterScan;
        }
        // Mirror of IsAfterScanIsComplete: true selects LogOff and clears the shutdown flag.
        set
        {
            RaisePropertySet(value);
            _scanSettings.LogOffAfterScan = value;
            if (value)
            {
                AfterScanAction = AfterScanAction.LogOff;
            }
        }
    }

    public bool IsClean
    {
        get
        {
            return _scanSettings.ScheduleClean;
        }
        set
        {
            RaisePropertySet(value);
            _scanSettings.ScheduleClean = value;

        }
    }

    public bool IsApplyClicked
    {
        get
        {
            return _scanSettings.IsScheduled;
        }
        // Persists the scheduled state, locks or unlocks the form, and re-evaluates both commands,
        // since their can-execute checks read this property.
        set
        {
            RaisePropertySet(value);
            _scanSettings.IsScheduled = value;
            IsFreezed = value;
            _startScheduleScanCommand.NotifyCanExecuteChanged();
            _cancelScheduleScanCommand.NotifyCanExecuteChanged();
        }
    }

    public bool IsFreezed
    {
        get
        {
            return _isFreezed;
        }
        set
        {
            SetProperty(ref _isFreezed, value);
        }
    }

    public List<int> MinuteOptions
    {
        get
        {
            return _minuteOptions;
        }
        set
        {
            _minuteOptions = value;
        }
    }

    public List<int> HourOptions
    {
        get
        {
            return _hourOptions;
        }
        set
        {
            _hourOptions = value;

        }
    }

    public ScanTime ScanFreq
    {
        get
        {
            return _scanFreq;
        }
        // Stores the mode in the settings and refreshes every property derived from it: the four
        // mode flags and the time label.
        set
        {
            SetProperty(ref _scanFreq, value);
            _scanSettings.ScheduleTimeMode = value;
            RaisePropertySet(value);
            RaisePropertyChanged(nameof(IsDailyMode));
            RaisePropertyChanged(nameof(IsMinutesMode));
            RaisePropertyChanged(nameof(ScanTimeLabel));
            RaisePropertyChanged(nameof(IsHourlyMode));
            RaisePropertyChanged(nameof(IsWeeklyMode));
        }
    }

    public string ScanTimeValidationMessage
    {
        get
        {
            return _scanTimeValidationMessage;
        }
        // Set by StartScheduleScanAsync when the interval is 0, and cleared by any accepted hour
        // or minute text.
        set
        {
            SetProperty(ref _scanTimeValidationMessage, value);
            RaisePropertySet(value);
            _startScheduleScanCommand.NotifyCanExecuteChanged();
        }
    }

    public string ScanDrivesValidationMessage
    {
        get
        {
            return _scanDrivesValidationMessage;
        }
        // Set when a full scan has no drive selected. It is cleared by choosing a quick scan,
        // through the SelectedScanType getter, or by a drive change that leaves at least one
        // location.
        set
        {
            SetProperty(ref _scanDrivesValidationMessage, value);
            RaisePropertySet(value);
            _startScheduleScanCommand.NotifyCanExecuteChanged();
        }
    }

    public AfterScanAction AfterScanAction
    {
        get
        {
            return _afterScanAction;
        }
        // Keeps the log-off and shutdown flags mutually exclusive: each of the three handled
        // values sets the two flags to a fixed pair. Any other value leaves both flags as they
        // are.
        set
        {
            SetProperty(ref _afterScanAction, value);
            if (value == AfterScanAction.LogOff)
            {
                _scanSettings.LogOffAfterScan = true;
                _scanSettings.ShutdownAfterScheduleScan = false;
            }

            if (value == AfterScanAction.Shutdown)
            {
                _scanSettings.LogOffAfterScan = false;
                _scanSettings.ShutdownAfterScheduleScan = true;
            }

            if (value == AfterScanAction.DoNothing)
            {
                _scanSettings.LogOffAfterScan = false;
                _scanSettings.ShutdownAfterScheduleScan = false;
            }

            RaisePropertySet(value);
        }
    }

    public bool IsDailyMode
    {
        get
        {
            return ScanFreq == Suite.Common.Av.ScanTime.Daily;
        }
    }

    public bool IsWeeklyMode
    {
        get
        {
            return ScanFreq == Suite.Common.Av.ScanTime.Weekly;
        }
    }

    public bool IsMinutesMode
    {
        get
        {
            return ScanFreq == Suite.Common.Av.ScanTime.Minutes;
        }
    }

    public bool IsHourlyMode
    {
        get
        {
            return ScanFreq == Suite.Common.Av.ScanTime.Hourly;
        }
    }

    /// <summary>
    /// Goes through the SelectedScanType getter, so it reads the scan type from the settings and
    /// refreshes IsFullScanVisible.
    /// </summary>
    public string ScanTypeLabel
    {
        get
        {
            if (SelectedScanType)
            {
                return FullScan;
            }

            return QuickScan;
        }
    }

    public string ScanTimeLabel
    {
        get
        {
            return GetScanTimeLabel();
        }
    }

    public IPresentationCommand StartScheduleCommand
    {
        get
        {
            return _startScheduleScanCommand;
        }
    }

    public IPresentationCommand CancelScheduleCommand
    {
        get
        {
            return _cancelScheduleScanCommand;
        }
    }

    [Child]
    public IObservableReadOnlyCollection<IDriveInstanceViewModel> DriveEntityList
    {
        get
        {
            return _driveEntityList;
        }
    }

    [Child]
    public IQuickScanViewModel QuickScanViewModel
    {
        get
        {
            return _quickScanViewModel;
        }
    }

    [Child]
    public IFullScanViewModel FullScanViewModel
    {
        get
        {
            return _fullScanViewModel;
        }
    }

    private static CultureInfo GetCulture()
    {
        // Uses the Windows user locale name from the registry. The current culture's name is used
        // when the key is missing or when the value is absent.
        string culture = (string)Registry.GetValue("HKEY_CURRENT_USER\\Control Panel\\International", "LocaleName", CultureInfo.CurrentCulture.Name) ?? CultureInfo.CurrentCulture.Name;
        return CultureInfo.GetCultureInfo(culture);
    }

    /// <summary>
    /// Until this completes, DriveEntityList is the empty initial list. Because the awaited call
    /// uses ConfigureAwait(false), the list swap and the change notification may run off the UI
    /// thread. The notification is needed because the field is replaced with a new list instance.
    /// </summary>
    protected override async void OnInitialize()
    {
        var driveViewModels = await _driveInstanceViewModelsFactory.Create(new EventHandler(OnDrivePropertyChanged))
            .ConfigureAwait(false);

        var driveEntityList = new ObservableList<IDriveInstanceViewModel>();
        driveEntityList.AddRange(driveViewModels);
        _driveEntityList = driveEntityList;

        RaisePropertyChanged(nameof(DriveEntityList));
    }

    /// <summary>
    /// Rebuilds the schedule locations from every currently selected drive on each change. The
    /// drive validation message is cleared only when at least one location remains, so an empty
    /// selection keeps any shown message.
    /// </summary>
    private void OnDrivePropertyChanged(object? _, EventArgs __)
    {
        _scanSettings.SetScheduleScanLocations([
            .. DriveEntityList
            .Where(drive => drive.IsSelected)
            .Select(drive => drive.DriveLetter),
        ]);

        if (_scanSettings.ScheduleScanLocations is not null && _scanSettings.ScheduleScanLocations.Any())
        {
            ScanDrivesValidationMessage = string.Empty;
        }
    }

    /// <summary>
    /// Only drives that are not yet selected are changed. The filtered list is taken first, so
    /// changing IsSelected cannot alter the set being iterated.
    /// </summary>
    public void SelectAllEntity()
    {
        DriveEntityList
            .Where(drive => !drive.IsSelected)
            .ToList()
            .ForEach(item => { item.IsSelected = true; });
    }

    /// <summary>
    /// Counterpart of SelectAllEntity: only selected drives are changed.
    /// </summary>
    public void DeselectAllEntity()
    {
        DriveEntityList
            .Where(drive => drive.IsSelected)
            .ToList()
            .ForEach(item => { item.IsSelected = false; });
    }

    private bool CanStartSchedule()
    {
        return !IsApplyClicked;
    }

    private bool CanCancelSchedule()
    {
        return IsApplyClicked;
    }

    private async Task CancelScheduleScanAsync()
    {
        // Clearing the flag first unlocks the form and swaps which command is enabled before the
        // service call. The service then receives a rule that never fires and an empty location
        // list.
        IsApplyClicked = false;
        await _serviceManagement.ExecuteAsync(new ScheduleScanCommand(
            _scanSettings.ScheduleScanType,
            Suite.Common.Scheduling.ScheduleRule.Never,
            [],
            AntivirusReason.Schedule)).ConfigureAwait(false);
    }

    /// <summary>
    /// Runs the checks in order: subscription, interval, drives. It then writes the chosen options
    /// into the settings, builds the rule for the current mode, sends it, and shows the computed
    /// next run.
    /// </summary>
    private async Task StartScheduleScanAsync()
    {
        try
        {
            // With no active subscription, nothing is saved; the workflow is sent to the
            // subscription-expired action instead.
            if (!_authStateService.AuthState.Subscription.IsActive)
            {
                await _workflowDataAcceptor.SubmitAsync(WorkflowData.From(this) with { Action = AntivirusWorkflowActions.SubscriptionExpired }).ConfigureAwait(true);

                return;
            }

            var isAllValid = true;

            // The parsed value is checked, so empty, "0" or text that does not parse gives an
            // interval of 0 and is rejected.
            if ((IsHourlyMode && Hour == 0) || (IsMinutesMode && Minutes == 0))
            {
                ScanTimeValidationMessage = NotSetScanTime;
                isAllValid = false;
            }

            // Drive selection matters only for a full scan; a quick scan uses fixed paths.
            if (DriveEntityList.All(drive => !drive.IsSelected) && _scanSettings.ScheduleScanType == OnDemandScanType.Full)
            {
                ScanDrivesValidationMessage = ScanLocationsEmpty;
                isAllValid = false;
            }

            // Both validation messages are set before returning, so the user sees every failed
            // check at once.
            if (!isAllValid)
            {
                return;
            }

            // From here on the schedule counts as applied, even though the service call below has
            // not run yet.
            IsApplyClicked = true;
            _scanSettings.ScheduleTimeMode = ScanFreq;
            // Each flag survives only if it matches the chosen action. For example, if the
            // shutdown flag is true but the action is LogOff, the shutdown flag becomes false.
            _scanSettings.ShutdownAfterScheduleScan = _scanSettings.ShutdownAfterScheduleScan && AfterScanAction == AfterScanAction.Shutdown;
            _scanSettings.LogOffAfterScan = _scanSettings.LogOffAfterScan && AfterScanAction == AfterScanAction.LogOff;

            // The visible scan panel decides the scan type stored in the settings.
            if (IsFullScanVisible)
            {
                _scanSettings.ScheduleScanType = OnDemandScanType.Full;
            }
            else
            {
                _scanSettings.ScheduleScanType = OnDemandScanType.Quick;
            }

            var currentScanType = GetScanInterval();

            ScheduleRule rule;

            if (IsDailyMode)
            {
                // Subtracts the current time of day from the target time of day. For example, a
                // target of 18:00 at 14:30 gives +3:30 and a first run at 18:00 today. A target of
                // 09:00 at 14:30 gives -5:30, so the start passed to the rule is 09:00 today,
                // which has already passed.
                var time = new DateTime(1, 1, 1, ScanTime.Hour, ScanTime.Minute, ScanTime.Second) - new DateTime(1, 1, 1, DateTime.Now.Hour, DateTime.Now.Minute, DateTime.Now.Second);
                if (time > TimeSpan.Zero)
                {
                    time = time.Duration();
                }

                rule = ScheduleRule.Recurrent(DateTime.Now.Add(time), currentScanType, Constants.DailyScheduleCron);
            }
            else if (IsWeeklyMode)
            {
                // Week 0 stands for Monday. For example, with Week 2 (Wednesday) on a Monday
                // (DayOfWeek 1): (3 - 1 + 7) % 7 = 2 days ahead. Week 6 gives (7 - d + 7) % 7,
                // which matches Sunday as DayOfWeek 0.
                var daysUntilTargetDay = (Week + 1 - (int)DateTime.Now.DayOfWeek + 7) % 7;
                var targetTimeSpan = new TimeSpan(WeeklyScanTime.Hour, WeeklyScanTime.Minute, 0);
                var nextExecutionDate = DateTimeOffset.Now.Date.AddDays(daysUntilTargetDay).Add(targetTimeSpan);

                if (daysUntilTargetDay == 0) // Target is Today
                {
                    if (DateTimeOffset.Now.TimeOfDay > targetTimeSpan) // Target time has already passed today
                    {
                        nextExecutionDate = nextExecutionDate.AddDays(7); // Set to the same day next week
                    }
                }

                // The weekly rule starts at the computed date and time and repeats every 7 days,
                // as given by GetScanInterval.
                rule = ScheduleRule.Recurrent(nextExecutionDate, currentScanType, "0 0 0 ? * *");
            }
            else if (IsHourlyMode)
            {
                // Hourly and minute schedules start immediately; only the interval from
                // GetScanInterval differs between them.
                rule = ScheduleRule.Recurrent(DateTimeOffset.Now, currentScanType, Constants.HourlyScheduleCron);
            }
            else
            {
                rule = ScheduleRule.Recurrent(DateTimeOffset.Now, currentScanType, Constants.MinutesScheduleCron);
            }

            IReadOnlyCollection<string> scanLocations;

            // A quick scan uses the fixed quick-scan paths, and a full scan uses the selected
            // drive letters. Any other type sends no locations.
            if (_scanSettings.ScheduleScanType == OnDemandScanType.Quick)
            {
                scanLocations = ScanPaths.QuickScanPaths;
            }
            else if (_scanSettings.ScheduleScanType == OnDemandScanType.Full)
            {
                scanLocations = DriveEntityList
                .Where(drive => drive.IsSelected)
                .Select(drive => drive.DriveLetter)
                .ToList()
                .AsReadOnly();
            }
            else
            {
                scanLocations = Array.Empty<string>();
            }

            await _serviceManagement.ExecuteAsync(new ScheduleScanCommand(
               _scanSettings.ScheduleScanType,
               rule,
               [.. scanLocations],
               AntivirusReason.Schedule)).ConfigureAwait(false);

            _messageToastService.Show(ScheduleScanIsStarted, false, MessageToastIdentifiers.AvScheduledScansToast, false);

            await _workflowDataAcceptor.SubmitAsync(WorkflowData.From(this) with { Action = AntivirusWorkflowActions.OpenScheduleScanTab }).ConfigureAwait(false);

            // The shown next run comes from the rule just sent, evaluated against the current
            // local time.
            var nextExecutionDateTime = rule.GetNextExecutionTime(DateTime.Now).DateTime;

            NextScan = nextExecutionDateTime;
        }
        catch (Exception)
        {
            throw;
        }
    }

    /// <summary>
    /// Converts the chosen mode into the repeat interval. Daily is the span between two reads of
    /// DateTime.Now 24 hours apart, weekly is 7 days, and hourly and minute modes use the parsed
    /// text. For example, HourText "3" gives 3 hours, and MinutesText "20" gives 20 minutes.
    /// </summary>
    private TimeSpan GetScanInterval()
    {
        TimeSpan currentScanType;

        if (IsDailyMode)
        {
            currentScanType = DateTime.Now.AddHours(24) - DateTime.Now;
        }
        else if (IsWeeklyMode)
        {
            currentScanType = TimeSpan.FromDays(7);
        }
        else if (IsHourlyMode)
        {
            // Hour is 0 when HourText does not parse; StartScheduleScanAsync rejects a zero Hour
            // in hourly mode before this runs.
            currentScanType = TimeSpan.FromHours(Hour);
        }
        else
        {
            currentScanType = TimeSpan.FromMinutes(Minutes);
        }

        return currentScanType;
    }

    /// <summary>
    /// Called on a thread-pool thread for each scan start or completion. If the service reports a
    /// scheduled scan and a schedule is applied here, the next run is the last scan date plus the
    /// current interval; for example, a last scan at 10:00 in 3-hour mode gives 13:00.
    /// Communication failures are ignored, so NextScan keeps its previous value.
    /// </summary>
    private async Task ReloadScheduleInformationAsync()
    {
        try
        {
            var response = await _serviceManagement.RequestAsync(new ScanHistoryQuery()).ConfigureAwait(false);
            if (response.IsScheduledScan)
            {
                if (IsApplyClicked)
                {
                    var date = response.LastScanDate;

                    var time = GetScanInterval();
                    NextScan = date.Add(time).DateTime;
                }
            }
        }
        catch (ServiceCommunicationException)
        {
        }
    }

    private void SetNextScheduledScanDate()
    {
        // Only for a schedule that is already applied: the first recurrent schedule registered for
        // the current scan type provides the next run after now.
        if (IsApplyClicked)
        {
            var nextScan = _scheduler.GetSchedule(_scanSettings.ScheduleScanType).FirstOrDefault(static x => x.IsRecurrent()).GetNextExecutionTime(DateTime.Now);

            NextScan = nextScan.DateTime;
        }
    }

    /// <summary>
    /// Builds the human-readable summary for the current frequency, using the registry locale for
    /// times. A frequency outside the four handled cases gives an empty label.
    /// </summary>
    private string GetScanTimeLabel()
    {
        string scanTimeLabel = string.Empty;
        switch (ScanFreq)
        {
            case Suite.Common.Av.ScanTime.Daily:
                string scanTimeDaily = ScanTime.ToString("t", GetCulture());
                scanTimeLabel = Build + " " + scanTimeDaily;
                break;
            case Suite.Common.Av.ScanTime.Minutes:
                scanTimeLabel = string.Format(Every_minutes_label, _scanSettings.ScheduleMinuteTime);
                break;
            case Suite.Common.Av.ScanTime.Weekly:
                // DayNames starts at Sunday. So Week 0 maps to index 1 (Monday), and Week 6 wraps
                // to index 0 (Sunday).
                int day = Week == 6 ? 0 : Week + 1;
                string weekDay = DateTimeFormatInfo.CurrentInfo.DayNames[day];
                string timeWeek = WeeklyScanTime.ToString("t", GetCulture());
                scanTimeLabel = Weekly_at + " " + weekDay + " " + Antivirus.At + " " + timeWeek;
                break;
            case Suite.Common.Av.ScanTime.Hourly:
                string hourLabel = Antivirus.Hour;
                // The plural word is chosen from the parsed HourText, for example "3" gives
                // "Hours". The number shown comes from the settings value.
                if (Hour > 1)
                {
                    hourLabel = Antivirus.Hours;
                }

                scanTimeLabel = string.Format(Every_hours_label, _scanSettings.ScheduleHourlyTime, hourLabel);
                break;
        }

        return scanTimeLabel;
    }

    /// <summary>
    /// Each yielded subscription pairs a settings flag with the checkbox property that reads it.
    /// </summary>
    protected override IEnumerable<IDisposable> ProvideSubscriptions()
    {
        yield return Bind(() => _scanSettings.ShutdownAfterScheduleScan, () => IsAfterScanIsComplete);
        yield return Bind(() => _scanSettings.LogOffAfterScan, () => IsLogOffAfterScan);
    }

    /// <summary>
    /// Disposes the scan-callback subscription made in the constructor, which stops further reloads
    /// of the next-run time.
    /// </summary>
    public void Dispose()
    {
        _subscriptions.Dispose();
    }
}
