/*
 * Backs the antivirus dashboard page. It turns the state of the engine, updates, the on-access
 * scanner and its enable and disable commands into bindable flags and status text, and exposes
 * commands that start workflows or launch a companion app. Most derived properties are recomputed
 * on every read from the injected services. ProvideSubscriptions pairs each service value with the
 * properties computed from it. The constructor starts a 10-second timer for IsPremiumExpired, may
 * start a one-second expiry countdown that can switch protection off, and loads device counts in
 * the background. Dispose stops both timers.
 */
using Calvotor.Abstractions.OnAccessScan;
using Foundation.Annotations;
using Foundation.Auth;
using Foundation.Bcl;
using Foundation.Common;
using Foundation.Composition.Annotations;
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.ViewModels.Commands;
using Foundation.Sdk.Presentation.ViewModels.Navigation.Workflows;
using Foundation.Sdk.Presentation.ViewModels.Tracking;
using NLog;
using Suite.Client.Account;
using Suite.Client.Av;
using Suite.Client.Av.Presentation.ViewModels.Tabs;
using Suite.Client.Av.Presentation.Workflows.Main;
using Suite.Client.Av.Presentation.Workflows.Performance;
using Suite.Client.Launchers;
using Suite.Client.Localization.Properties.Aura;
using Suite.Client.Presentation.ViewModels.Toasts;
using Suite.Client.Presentation.Workflows;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using Foundation.Composition.Lifetimes;
using Calvotor.Abstractions.Engine;
using Suite.Client.Presentation.ViewModels;
using Calvotor.Abstractions.Update;
using Foundation.Sdk.Presentation.Converters;
using Suite.Common.Account;
using Suite.Common.Av;
using AuraStrings = Suite.Client.Localization.Properties.Aura.Resources;

namespace Suite.Client.Av.Presentation.ViewModels
{
    internal class AvDashboardViewModel : ViewModel, IAvDashboardViewModel, INavigationPageViewModel
    {
        #region Fields
        /// <summary>
        /// Used only by GetStatusMessage, which logs its inputs and chosen text at debug level on
        /// every evaluation.
        /// </summary>
        private static readonly ILogger _logger = LogManager.GetCurrentClassLogger();
        private readonly IWorkflowManager _workflowManager;
        private readonly IWorkflowDataAcceptor _workflowDataAcceptor;
        private readonly IAntivirusWorkflow _antivirusWorkflow;
        private readonly IPerformanceWorkflow _performanceWorkflow;
        private readonly IEliteStatusService _eliteStatusService;
        private readonly IUltraVpnLauncherService _ultraVpnLauncherService;
        private readonly IMessageToastService _messageToastService;
        private readonly IAntivirusStatusInfo _antivirusStatusInfo;
        private readonly IAntivirusUpdateInfo _antivirusUpdateInfo;
        private readonly IOnAccessScanControls _accessScanControls;
        private readonly IAuthStateService _authStateService;
        private readonly IOnAccessScanManager _onAccessScanManager;
        private readonly ICohortDependantFeatures _cohortDependantFeatures;
        /// <summary>
        /// Both device counts show 1 until LoadEliteStatusInfo finishes, because the constructor
        /// does not wait for it.
        /// </summary>
        private int _numOfDevices = 1;
        private int _maxNumOfDevices = 1;
        /// <summary>
        /// Countdown parts for the expiry banner. They are written only by
        /// OnExpirationJustAfterMidnight while the banner is in progress, and become null on a tick
        /// where SubscriptionTermEnd reads null.
        /// </summary>
        private int? _expirationDays = 0;
        private int? _expirationHours = 0;
        private int? _expirationMinutes = 0;
        private int? _expirationSeconds = 0;
        /// <summary>
        /// Holds an ExpirationType (None, ExpirationInProgress or Expired) rather than a flag. It
        /// starts at the enum's default and is changed only by the countdown timer callback.
        /// </summary>
        private ExpirationType _isExpirationBannerAvailable;
        /// <summary>
        /// The getters of IsEnableAvailable and IsEnabled overwrite these fields on every read, so
        /// a value stored by a setter lasts only until the next get.
        /// </summary>
        private bool _isEnableAvailable;
        private bool _isEnabled;
        private bool _isPremiumExpired;
        /// <summary>
        /// Created only when LoadExpirationBannerTimer's conditions hold, and disposed by its own
        /// callback once the countdown reaches a final state.
        /// </summary>
        private System.Threading.Timer _expirationBannerTimer;
        private System.Threading.Timer _premiumStatusTimer;
        private readonly IPresentationCommand _openScanHistoryCommand;
        private readonly IPresentationCommand _scanReportCommand;
        private readonly IPresentationCommand _scanNowCommand;
        private readonly IPresentationCommand _openUltraVpnCommand;
        private readonly IPresentationCommand _stayProtectedSubscribeCommand;
        private readonly IPresentationCommand _goToPaywallCommand;
        private ISignaturesCardViewModel _signaturesCard;
        private readonly IAvEducationInfoViewModel _avEducationInfoViewModel;
        #endregion
        #region Contructors

        /// <summary>
        /// All dependencies are validated and stored before the commands and timers are created,
        /// because the timer callbacks and the command handlers read these fields.
        /// </summary>
        public AvDashboardViewModel(
            IEliteStatusService eliteStatusService,
            IUltraVpnLauncherService ultraVpnLauncherService,
            IWorkflowManager workflowManager,
            IWorkflowDataAcceptor workflowDataAcceptor,
            IAntivirusWorkflow antivirusWorkflow,
            IPerformanceWorkflow performanceWorkflow,
            IMessageToastService messageToastService,
            IAntivirusStatusInfo antivirusStatusInfo,
            IAntivirusUpdateInfo antivirusUpdateInfo,
            IOnAccessScanControls accessScanControls,
            IAuthStateService authStateService,
            IOnAccessScanManager onAccessScanManager,
            IAvEducationInfoViewModel educationInfoViewModel,
            ICohortDependantFeatures cohortDependantFeatures
        )
        {
            Check.NotNull(eliteStatusService, nameof(eliteStatusService));
            Check.NotNull(workflowManager, nameof(workflowManager));
            Check.NotNull(workflowDataAcceptor, nameof(workflowDataAcceptor));
            Check.NotNull(antivirusWorkflow, nameof(antivirusWorkflow));
            Check.NotNull(performanceWorkflow, nameof(performanceWorkflow));
            Check.NotNull(messageToastService, nameof(messageToastService));
            Check.NotNull(ultraVpnLauncherService, nameof(ultraVpnLauncherService));
            Check.NotNull(antivirusStatusInfo, nameof(antivirusStatusInfo));
            Check.NotNull(antivirusUpdateInfo, nameof(antivirusUpdateInfo));
            Check.NotNull(accessScanControls, nameof(accessScanControls));
            Check.NotNull(authStateService, nameof(authStateService));
            Check.NotNull(onAccessScanManager, nameof(onAccessScanManager));
            Check.NotNull(educationInfoViewModel, nameof(educationInfoViewModel));
            Check.NotNull(cohortDependantFeatures, nameof(cohortDependantFeatures));
            _eliteStatusService = eliteStatusService;
            _ultraVpnLauncherService = ultraVpnLauncherService;
            _workflowManager = workflowManager;
            _workflowDataAcceptor = workflowDataAcceptor;
            _antivirusWorkflow = antivirusWorkflow;
            _performanceWorkflow = performanceWorkflow;
            _messageToastService = messageToastService;
            _antivirusStatusInfo = antivirusStatusInfo;
            _antivirusUpdateInfo = antivirusUpdateInfo;
            _accessScanControls = accessScanControls;
            _authStateService = authStateService;
            _onAccessScanManager = onAccessScanManager;
            _cohortDependantFeatures = cohortDependantFeatures;
            _avEducationInfoViewModel = educationInfoViewModel;
            // Each command wraps one private async handler of this class.
            _openScanHistoryCommand = new AsyncCommand(OpenScanHistory);
            _scanReportCommand = new AsyncCommand(OpenScanReport);
            _scanNowCommand = new AsyncCommand(StartScan);
            _openUltraVpnCommand = new AsyncCommand(OpenUltraVpn);
            _stayProtectedSubscribeCommand = new AsyncCommand(StayProtectedButtonClick);
            _goToPaywallCommand = new AsyncCommand(GoToPaywallButtonClick);

            // The timers are created with a due time of 0, so their first callbacks are queued on
            // the thread pool at once and may run before the constructor returns. That is why
            // every field they read is assigned above.
            LoadExpirationBannerTimer();
            ObservePremiumStatus();
            // This is an async void call, so construction continues without waiting. NumOfDevices
            // and MaxNumOfDevices change later, on whatever thread completes the load.
            LoadEliteStatusInfo();

            // Announces UpdateProgress once at construction, because the Bind on UpdateProgress
            // reacts only to later changes.
            RaisePropertyChanged(nameof(UpdateProgress));
        }
        #endregion
        #region Properties

        public int NumOfDevices
        {
            get => _numOfDevices;
            set => SetProperty(ref _numOfDevices, value);
        }

        public int MaxNumOfDevices
        {
            get => _maxNumOfDevices;
            set => SetProperty(ref _maxNumOfDevices, value);
        }

        /// <summary>
        /// Has no backing field and is recomputed on each read. Views learn of changes through the
        /// StatusMessage Binds in ProvideSubscriptions.
        /// </summary>
        public string StatusMessage => GetStatusMessage();

        public string SubStatusMessage => GetSubStatusMessage();

        /// <summary>
        /// Returns null unless the on-access setting is Paused. GetSubStatusMessage relies on this
        /// to tell a snoozed scanner from an off one.
        /// </summary>
        public TimeSpan? ResumeTime
        {
            get
            {
                if (_onAccessScanManager.ScanSettingState != AvOnAccessScanSettingState.Paused)
                {
                    return null;
                }

                return _onAccessScanManager.ResumeTime;
            }
        }

        public int? ExpirationDays
        {
            get => _expirationDays;
            set => SetProperty(ref _expirationDays, value);
        }

        public int? ExpirationHours
        {
            get => _expirationHours;
            set => SetProperty(ref _expirationHours, value);
        }

        public int? ExpirationMinutes
        {
            get => _expirationMinutes;
            set => SetProperty(ref _expirationMinutes, value);
        }

        public int? ExpirationSeconds
        {
            get => _expirationSeconds;
            set => SetProperty(ref _expirationSeconds, value);
        }

        /// <summary>
        /// Refreshed by CheckPremiumStatus every 10 seconds, so it can lag a subscription change by
        /// up to that long.
        /// </summary>
        public bool IsPremiumExpired
        {
            get => _isPremiumExpired;
            set => SetProperty(ref _isPremiumExpired, value);
        }

        /// <summary>
        /// Reads through to the current auth state each time. Null means no end date, and then no
        /// countdown starts.
        /// </summary>
        public DateTime? SubscriptionTermEnd => _authStateService.AuthState.Subscription.SubscriptionTermEnd;

        public IPresentationCommand OpenScanHistoryCommand => _openScanHistoryCommand;

        public IPresentationCommand ScanReportCommand => _scanReportCommand;

        public IPresentationCommand ScanNowCommand => _scanNowCommand;

        public IPresentationCommand OpenUltraVpnCommand => _openUltraVpnCommand;

        /// <summary>
        /// Exposes the on-access enable command directly, so its busy state is the same one read by
        /// IsBusy and the status messages.
        /// </summary>
        public IAsyncPresentationCommand EnableCommand => _accessScanControls.EnableCommand;

        /// <summary>
        /// Shows the update tooltip whenever any update state other than None is active. Otherwise
        /// it shows the plain button text.
        /// </summary>
        public string ScanNowDisabledTooltip => IsUpdating ? AuraStrings.Dashboard_Scan_Button_UpdateToolTip : AuraStrings.Dashboard_Scan_Button;

        public IPresentationCommand StayProtectedSubscribeCommand => _stayProtectedSubscribeCommand;

        public IPresentationCommand GoToPaywallCommand => _goToPaywallCommand;

        /// <summary>
        /// An on-demand scan needs an initialized engine and no update activity of any kind.
        /// </summary>
        public bool IsOnDemandScanAvailable =>
            _antivirusStatusInfo.EngineState == EngineState.Initialized
            && !IsUpdating;

        /// <summary>
        /// Both conditions come from the on-access manager. Expiry and subscription checks are
        /// added separately in IsEnableAvailable.
        /// </summary>
        public bool IsOnAccessScanAvailable =>
           _onAccessScanManager.EngineState == OnAccessEngineState.Initialized
           && _onAccessScanManager.CanBeEnabled;

        /// <summary>
        /// Read by LoadExpirationBannerTimer to decide whether the countdown applies.
        /// </summary>
        public Cohort Cohort => _authStateService.AuthState.Subscription.Cohort;

        public bool IsVpnVisible => _cohortDependantFeatures.IsUltraVpnAvailable;

        /// <summary>
        /// True for any non-None update state. This is broader than HasProgress (Updating only) and
        /// IsBusy (Updating or Downloading).
        /// </summary>
        private bool IsUpdating => _antivirusUpdateInfo.UpdateState != global::Calvotor.Abstractions.Update.EngineUpdateState.None;

        public Percentage UpdateProgress => _antivirusUpdateInfo.UpdateProgress;

        /// <summary>
        /// The private setter means only the countdown callback moves the banner between None,
        /// ExpirationInProgress and Expired.
        /// </summary>
        public ExpirationType IsExpirationBannerAvailable
        {
            get => _isExpirationBannerAvailable;
            private set => SetProperty(ref _isExpirationBannerAvailable, value);
        }

        /// <summary>
        /// Downloading does not count here, so a progress indicator bound to this appears only in
        /// the Updating phase.
        /// </summary>
        public bool HasProgress =>
            _antivirusUpdateInfo.UpdateState == global::Calvotor.Abstractions.Update.EngineUpdateState.Updating;

        [Child]
		[Externally]
		public ISignaturesCardViewModel SignaturesCard
		{
			get => _signaturesCard;
			private set => _signaturesCard = value;
		}

        /// <summary>
        /// The getter is true only when the scanner is Enabled, the banner is not Expired and the
        /// subscription is active. For example, an Enabled scanner with an inactive subscription
        /// reads false.
        /// </summary>
        public bool IsEnabled
        {
            get => _isEnabled = _onAccessScanManager.ScanState == AvOnAccessScanState.Enabled && IsExpirationBannerAvailable != ExpirationType.Expired && _authStateService.AuthState.Subscription.IsActive;
            set
            {
                // The stored value is announced first, then a command is chosen. The next read
                // recomputes from live state, so the switch reflects the scanner rather than the
                // request.
                SetProperty(ref _isEnabled, value);
                RaisePropertySet(value);
                // With an expired banner or an inactive subscription, DisableForExpiredCommand
                // runs whatever value was set. Setting true after expiry therefore still disables
                // protection.
                if (IsExpirationBannerAvailable != ExpirationType.Expired && _authStateService.AuthState.Subscription.IsActive)
                {
                    if (value)
                    {
                        ((IPresentationCommand)_accessScanControls.EnableCommand).Execute(null);
                    }
                    else
                    {
                        ((IPresentationCommand)_accessScanControls.DisableCommand).Execute(null);
                    }
                }
                else
                {
                    ((IPresentationCommand)_accessScanControls.DisableForExpiredCommand).Execute(null);
                }
            }
        }

        /// <summary>
        /// Recomputed on read from availability, IsBusy, expiry and subscription state. The setter
        /// exists so the countdown callback can raise a change notification.
        /// </summary>
        public bool IsEnableAvailable
        {
            get => _isEnableAvailable = IsOnAccessScanAvailable && !IsBusy && IsExpirationBannerAvailable != ExpirationType.Expired && _authStateService.AuthState.Subscription.IsActive;
            set => SetProperty(ref _isEnableAvailable, value);
        }

        /// <summary>
        /// True during any transition. This covers a busy enable or disable command, an update that
        /// is updating or downloading, either engine initializing or uninitializing, and a scan
        /// state of enabling or disabling.
        /// </summary>
        public bool IsBusy
        {
            get
            {
                return _accessScanControls.EnableCommand.IsBusy || _accessScanControls.DisableCommand.IsBusy || _antivirusUpdateInfo.UpdateState == global::Calvotor.Abstractions.Update.EngineUpdateState.Updating ||
                       _antivirusUpdateInfo.UpdateState == global::Calvotor.Abstractions.Update.EngineUpdateState.Downloading ||
                       _antivirusStatusInfo.EngineState == EngineState.Initializing || _antivirusStatusInfo.EngineState == EngineState.Uninitializing ||
                       _onAccessScanManager.EngineState == OnAccessEngineState.Initializing ||
                       _onAccessScanManager.EngineState == OnAccessEngineState.Uninitializing ||
                       _onAccessScanManager.ScanState == AvOnAccessScanState.Enabling ||
                       _onAccessScanManager.ScanState == AvOnAccessScanState.Disabling;
            }
        }

        /// <summary>
        /// A percentage for a snooze progress display. Its only Bind is on ResumeTime, so it is
        /// re-read when the resume time changes, not as the clock advances.
        /// </summary>
        public double ResumePercentage => CalculateResumePercentage();

        [Child]
        public IAvEducationInfoViewModel EducationInfo => _avEducationInfoViewModel;

        /// <summary>
        /// Every input is read once into a local, so the branch taken and the debug log describe
        /// the same snapshot even if the services change meanwhile.
        /// </summary>
        private string GetStatusMessage()
        {
            var updateState = _antivirusUpdateInfo.UpdateState;
            var engineState = _antivirusStatusInfo.EngineState;
            var onAccessEngineState = _onAccessScanManager.EngineState;
            var onAccessScanState = _onAccessScanManager.ScanState;
            var isEnableCommandBusy = _accessScanControls.EnableCommand.IsBusy;
            var isDisableCommandBusy = _accessScanControls.DisableCommand.IsBusy;
            var canBeEnabled = _onAccessScanManager.CanBeEnabled;
            var scanSettingState = _onAccessScanManager.ScanSettingState;

            // Priority order: update activity or an initializing engine gives Enabling. An
            // on-access engine that is neither Initializing nor Initialized gives NotAvailable.
            // Otherwise the arms are tried top to bottom. For example, an Enabled scan state with
            // DisableCommand busy yields Stopping, because the busy arm precedes the Enabled arm.
            // An unmatched setting state yields an empty string.
            var result =
                updateState == global::Calvotor.Abstractions.Update.EngineUpdateState.Updating ||
                updateState == global::Calvotor.Abstractions.Update.EngineUpdateState.Downloading
                    ? AuraStrings.Dashboard_AutoScanCard_Subtitle_Enabling
                    : engineState == EngineState.Initializing
                        ? AuraStrings.Dashboard_AutoScanCard_Subtitle_Enabling
                        : onAccessEngineState switch
                        {
                            OnAccessEngineState.Initializing => AuraStrings.Dashboard_AutoScanCard_Subtitle_Enabling,
                            OnAccessEngineState.Initialized => onAccessScanState switch
                            {
                                AvOnAccessScanState.Enabling => AuraStrings.Dashboard_AutoScanCard_Subtitle_Starting,
                                _ when isEnableCommandBusy => AuraStrings.Dashboard_AutoScanCard_Subtitle_Starting,
                                AvOnAccessScanState.Disabling => AuraStrings.Dashboard_AutoScanCard_Subtitle_Stopping,
                                _ when isDisableCommandBusy => AuraStrings.Dashboard_AutoScanCard_Subtitle_Stopping,
                                AvOnAccessScanState.Enabled => AuraStrings.Dashboard_AutoScanCard_Subtitle_IsOn,
                                _ when !canBeEnabled => AuraStrings.Dashboard_AutoScanCard_Subtitle_NotAvailable,
                                _ => scanSettingState switch
                                {
                                    AvOnAccessScanSettingState.Disabled => AuraStrings.Dashboard_AutoScanCard_Subtitle_Off,
                                    AvOnAccessScanSettingState.Paused => AuraStrings.Dashboard_AutoScanCard_Subtitle_Snoozed,
                                    _ => string.Empty,
                                }
                            },
                            _ => AuraStrings.Dashboard_AutoScanCard_Subtitle_NotAvailable,
                        };

            // The culture applies to formatting of the structured values. Every evaluation is
            // logged, and evaluations happen on each property read.
            _logger.Debug(
                CultureInfo.CurrentCulture,
                "{method} {result}, {updateState}, {engineState}, {onAccessEngineState}, {onAccessScanState}, {isEnableCommandBusy}, {isDisableCommandBusy}, {canBeEnabled}, {scanSettingState}",
                nameof(GetStatusMessage),
                result,
                updateState,
                engineState,
                onAccessEngineState,
                onAccessScanState,
                isEnableCommandBusy,
                isDisableCommandBusy,
                canBeEnabled,
                scanSettingState);

            return result;
        }

        /// <summary>
        /// Any transition gives the in-progress text first. Next, an enabled scanner (as IsEnabled
        /// defines it) gives the On text. Next, a paused scanner with a resume time gives
        /// TurnsBackIn plus that time formatted in full. After that the disabled reason decides.
        /// Unknown reasons fall back to whether the scanner can be enabled.
        /// </summary>
        private string GetSubStatusMessage()
        {
            var engineStarting = _antivirusStatusInfo.EngineState == EngineState.Initializing || _onAccessScanManager.EngineState == OnAccessEngineState.Initializing;
            var scanGoingTo = _onAccessScanManager.ScanState == AvOnAccessScanState.Enabling ||
                               _onAccessScanManager.ScanState == AvOnAccessScanState.Disabling;
            var updateInProgress = _antivirusUpdateInfo.UpdateState == global::Calvotor.Abstractions.Update.EngineUpdateState.Updating ||
                                   _antivirusUpdateInfo.UpdateState == global::Calvotor.Abstractions.Update.EngineUpdateState.Downloading;
            // Engine start-up, a pending scan state change and a busy command share one message
            // with an update in progress. They are tested in separate branches only because they
            // are separate conditions.
            return engineStarting || scanGoingTo || _accessScanControls.EnableCommand.IsBusy || _accessScanControls.DisableCommand.IsBusy ?
                AuraStrings.Dashboard_AutoScanCard_EnableInProgress : updateInProgress ?
                AuraStrings.Dashboard_AutoScanCard_EnableInProgress : IsEnabled ?
                AuraStrings.Dashboard_AutoScanCard_Description_On :
                _onAccessScanManager.ScanSettingState == AvOnAccessScanSettingState.Paused && ResumeTime is not null ?
                        AuraStrings.Dashboard_AutoScanCard_Description_TurnsBackIn + DisplayTimeConverter.Convert((TimeSpan)ResumeTime, false, TimeConverterFormat.Full) :
                        _onAccessScanManager.DisabledReason switch
                        {
                            AvOnAccessDisabledReason.NoWscIntegration => AuraStrings.Dashboard_AutoScanCard_Description_DisabledByTheSystem,
                            AvOnAccessDisabledReason.NoDrivers => AuraStrings.Dashboard_AutoScanCard_Description_Error,
                            AvOnAccessDisabledReason.SignedOut => AuraStrings.Dashboard_AutoScanCard_Description_NotAvailable,
                            _ => _onAccessScanManager.CanBeEnabled
                                ? ResumeTime is not null
                                    ? AuraStrings.Dashboard_AutoScanCard_Description_TurnsOnIn
                                    : AuraStrings.Dashboard_AutoScanCard_Description_Off
                                : AuraStrings.Dashboard_AutoScanCard_Description_NotAvailable,
                        };
        }

        /// <summary>
        /// Opens the performance workflow on its Monitoring tab. The workflow's result is
        /// discarded.
        /// </summary>
        private async Task OpenScanHistory()
        {
            _ = await _workflowManager.RunAsync(_performanceWorkflow, ExplicitDependency.From(new PerformanceWorkflowData(PerformanceTab.Monitoring), false)).ConfigureAwait(false);
        }

        /// <summary>
        /// Same workflow as OpenScanHistory, but opened on the Scans tab.
        /// </summary>
        private async Task OpenScanReport()
        {
            _ = await _workflowManager.RunAsync(_performanceWorkflow, ExplicitDependency.From(new PerformanceWorkflowData(PerformanceTab.Scans), false)).ConfigureAwait(false);
        }

        /// <summary>
        /// Only InvalidOperationException from the launcher becomes an error toast. Any other
        /// exception leaves the command's task faulted.
        /// </summary>
        private async Task OpenUltraVpn()
        {
            try
            {
                await _ultraVpnLauncherService.StartUltraVpnAsync().ConfigureAwait(false);
            }
            catch (InvalidOperationException)
            {
                _messageToastService.Show(AuraStrings.AuraMessageToast_Error_CannotOpenApp, true, TrackingKeys.AvDevicesToast);
            }
            finally
            {
                // Runs on success and on failure, so the command's task stays pending for five
                // more seconds after every launch attempt.
                await Task.Delay(5000).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Hands this view model to the antivirus workflow as its data. The workflow can therefore
        /// read the dashboard's properties.
        /// </summary>
        private async Task StartScan()
        {
            _ = await _workflowManager.RunAsync(_antivirusWorkflow, ExplicitDependency.From(WorkflowData.From(this), false)).ConfigureAwait(false);
        }

        /// <summary>
        /// Runs the service call on the thread pool. With ConfigureAwait(false), the device
        /// properties are set on the completing thread rather than the caller's.
        /// </summary>
        private async void LoadEliteStatusInfo()
        {
            EliteStatusInfo result = await Task.Run(GetLicenseInfoInternal).ConfigureAwait(false);
            MaxNumOfDevices = (int)result.DevMax;
            // A used count of zero is shown as 1. For example, DevMax 5 with DevMaxUsed 0 gives 1
            // of 5, and DevMaxUsed 3 gives 3 of 5.
            NumOfDevices = result.DevMaxUsed == 0u ? 1 : (int)result.DevMaxUsed;
        }

        /// <summary>
        /// Fits the Task.Run overload that takes a function returning a task, which unwraps it into
        /// the EliteStatusInfo awaited above.
        /// </summary>
        private Task<EliteStatusInfo> GetLicenseInfoInternal()
        {
            return _eliteStatusService.GetEliteStatus();
        }

        /// <summary>
        /// Submits this view model as workflow data with its default action, to whichever workflow
        /// is waiting on the acceptor.
        /// </summary>
        private async Task StayProtectedButtonClick()
        {
            await _workflowDataAcceptor.SubmitAsync(WorkflowData.From(this)).ConfigureAwait(false);
        }

        /// <summary>
        /// Submits a copy of the same data with Action replaced by SubscriptionExpired. The `with`
        /// expression leaves the other members as WorkflowData.From set them.
        /// </summary>
        private async Task GoToPaywallButtonClick()
        {
            await _workflowDataAcceptor.SubmitAsync(WorkflowData.From(this) with { Action = AntivirusWorkflowActions.SubscriptionExpired }).ConfigureAwait(false);
        }

        /// <summary>
        /// Elapsed pause time as a share of the whole pause. Pause 10:00 and resume 10:30 make 1800
        /// s in total. At 10:06, 360/1800*100 gives 20. At 10:00:10 the result of about 0.56 is
        /// raised to 3, and past 10:30 it exceeds 100 because only a lower bound is applied.
        /// </summary>
        private double CalculateResumePercentage()
        {
            // Without both scheduled times there is no pause to measure, so the result is 0 rather
            // than the 3 floor.
            if (!_onAccessScanManager.ScheduledPausedTime.HasValue || !_onAccessScanManager.ScheduledResumeTime.HasValue)
            {
                return 0d;
            }

            var totalTime = _onAccessScanManager.ScheduledResumeTime.Value - _onAccessScanManager.ScheduledPausedTime.Value;
            var elapsedTime = DateTimeOffset.Now - _onAccessScanManager.ScheduledPausedTime.Value;
            return Math.Max((elapsedTime.TotalSeconds / totalTime.TotalSeconds) * 100, 3d);
        }

        /// <summary>
        /// Decided once, at construction. TimeSpan.Days truncates, so 9 days 23 hours passes the
        /// test and 10 days 1 hour does not. A null end date makes the lifted comparison false. An
        /// already-past end gives negative Days, which passes, and the first tick then marks the
        /// banner Expired.
        /// </summary>
        private void LoadExpirationBannerTimer()
        {
            // The cast from DateTime uses its Kind: a Utc value gets a zero offset, and Local or
            // Unspecified values get the local offset. Subtracting UtcNow then compares true
            // instants.
            var subscriptionTermEnd = (DateTimeOffset?)SubscriptionTermEnd;
            var timeDiff = subscriptionTermEnd - DateTimeOffset.UtcNow;

            if (timeDiff?.Days < 10 && _authStateService.AuthState.Subscription.IsOneTimePayment && Cohort == Cohort.KL)
            {
                // Ticks every 1000 ms starting immediately on the thread pool, and keeps running
                // until the callback disposes it.
                _expirationBannerTimer = new System.Threading.Timer(OnExpirationJustAfterMidnight, null, 0, 1000);
            }
        }

        private void ObservePremiumStatus()
        {
            // Ticks immediately and then every 10000 ms until Dispose.
            _premiumStatusTimer = new System.Threading.Timer(CheckPremiumStatus, null, 0, 10000);
        }

        /// <summary>
        /// The state argument is always null here and unused. IsPremiumExpired simply becomes the
        /// inverse of the subscription's IsActive.
        /// </summary>
        private void CheckPremiumStatus(object d)
        {
            if (!_authStateService.AuthState.Subscription.IsActive)
            {
                IsPremiumExpired = true;
            }
            else
            {
                IsPremiumExpired = false;
            }
        }

        /// <summary>
        /// Recomputes the remaining time on every one-second tick and ends in one of three
        /// outcomes: expired, no longer within 10 days, or counting down.
        /// </summary>
        private void OnExpirationJustAfterMidnight(object d)
        {
            var subscriptionTermEnd = (DateTimeOffset?)SubscriptionTermEnd;
            var timeRemaining = subscriptionTermEnd - DateTimeOffset.UtcNow;

            // The banner is set to Expired before IsEnabled is written. The IsEnabled setter then
            // sees Expired and runs DisableForExpiredCommand instead of the ordinary disable.
            if (timeRemaining?.TotalSeconds <= 0)
            {
                IsExpirationBannerAvailable = ExpirationType.Expired;
                IsEnableAvailable = false;
                IsEnabled = false;

                // Stops further ticks. The timer field is not cleared, so Dispose later disposes
                // it again.
                _expirationBannerTimer?.Dispose();

                return;
            }

            // Covers a term end moved 10 or more days away. IsEnabled is written while the banner
            // still holds its previous value, so with an active subscription this runs
            // DisableCommand before the banner is cleared.
            if (timeRemaining?.Days >= 10)
            {
                IsEnabled = false;
                IsEnableAvailable = false;

                IsExpirationBannerAvailable = ExpirationType.None;

                _expirationBannerTimer?.Dispose();

                return;
            }

            // Remaining time splits into its TimeSpan parts. For example, 2 days 3 h 4 min 5 s
            // sets 2, 3, 4 and 5.
            IsExpirationBannerAvailable = ExpirationType.ExpirationInProgress;

            ExpirationDays = timeRemaining?.Days;
            ExpirationHours = timeRemaining?.Hours;
            ExpirationMinutes = timeRemaining?.Minutes;
            ExpirationSeconds = timeRemaining?.Seconds;
        }

        /// <summary>
        /// Each Bind pairs a service value with a property of this view model that is computed from
        /// it. Entries are grouped by dependent property, so a new input read by one of these
        /// getters needs its own Bind here.
        /// </summary>
        protected override IEnumerable<IDisposable> ProvideSubscriptions()
        {
            yield return Bind(
                () => _accessScanControls.EnableCommand.IsBusy,
                () => IsBusy);

            yield return Bind(
                () => _accessScanControls.DisableCommand.IsBusy,
                () => IsBusy);

            yield return Bind(
                () => _antivirusUpdateInfo.UpdateState,
                () => IsBusy);

            yield return Bind(
                () => _antivirusStatusInfo.EngineState,
                () => IsBusy);

            yield return Bind(
                () => _onAccessScanManager.EngineState,
                () => IsBusy);

            yield return Bind(
                () => _onAccessScanManager.ScanState,
                () => IsBusy);

            yield return Bind(
                () => _antivirusStatusInfo.EngineState,
                () => IsOnDemandScanAvailable);

            yield return Bind(
                () => _antivirusUpdateInfo.UpdateState,
                () => IsOnDemandScanAvailable);

            yield return Bind(
                () => _onAccessScanManager.EngineState,
                () => IsOnAccessScanAvailable);

            yield return Bind(
                () => _onAccessScanManager.CanBeEnabled,
                () => IsOnAccessScanAvailable);

            yield return Bind(
                () => _antivirusUpdateInfo.UpdateState,
                () => StatusMessage);

            yield return Bind(
                () => _antivirusStatusInfo.EngineState,
                () => StatusMessage);

            yield return Bind(
                () => _onAccessScanManager.EngineState,
                () => StatusMessage);

            yield return Bind(
                () => _onAccessScanManager.ScanState,
                () => StatusMessage);

            yield return Bind(
                () => _onAccessScanManager.CanBeEnabled,
                () => StatusMessage);

            yield return Bind(
                () => _onAccessScanManager.ScanSettingState,
                () => StatusMessage);

            yield return Bind(
                () => _accessScanControls.EnableCommand.IsBusy,
                () => StatusMessage);

            yield return Bind(
                () => _accessScanControls.DisableCommand.IsBusy,
                () => StatusMessage);

            // IsEnabled is bound only to the scan state. Changes to the banner or subscription
            // reach it through the countdown callback's setter calls.
            yield return Bind(
                () => _onAccessScanManager.ScanState,
                () => IsEnabled);

            yield return Bind(
                () => _onAccessScanManager.ScanSettingState,
                () => ResumeTime);

            yield return Bind(
                () => _onAccessScanManager.ResumeTime,
                () => ResumeTime);

            yield return Bind(
                () => _antivirusStatusInfo.EngineState,
                () => SubStatusMessage);

            yield return Bind(
                () => _onAccessScanManager.EngineState,
                () => SubStatusMessage);

            yield return Bind(
                () => _onAccessScanManager.ScanState,
                () => SubStatusMessage);

            yield return Bind(
                () => _antivirusUpdateInfo.UpdateState,
                () => SubStatusMessage);

            yield return Bind(
                () => _onAccessScanManager.ScanSettingState,
                () => SubStatusMessage);

            yield return Bind(
                () => _onAccessScanManager.ResumeTime,
                () => SubStatusMessage);

            yield return Bind(
                () => _onAccessScanManager.DisabledReason,
                () => SubStatusMessage);

            yield return Bind(
                () => _onAccessScanManager.CanBeEnabled,
                () => SubStatusMessage);

            yield return Bind(
                () => _accessScanControls.EnableCommand.IsBusy,
                () => SubStatusMessage);

            yield return Bind(
                () => _accessScanControls.DisableCommand.IsBusy,
                () => SubStatusMessage);

            yield return Bind(
                () => _accessScanControls.EnableCommand.IsBusy,
                () => IsEnableAvailable);

            yield return Bind(
                () => _accessScanControls.DisableCommand.IsBusy,
                () => IsEnableAvailable);

            yield return Bind(
                () => _antivirusUpdateInfo.UpdateState,
                () => IsEnableAvailable);

            yield return Bind(
                () => _antivirusStatusInfo.EngineState,
                () => IsEnableAvailable);

            yield return Bind(
                () => _onAccessScanManager.EngineState,
                () => IsEnableAvailable);

            yield return Bind(
                () => _onAccessScanManager.ScanState,
                () => IsEnableAvailable);

            yield return Bind(
                () => _onAccessScanManager.CanBeEnabled,
                () => IsEnableAvailable);

            // UpdateProgress reads straight through to the update info, so this Bind is what
            // carries each progress change to the view.
            yield return Bind(
                () => _antivirusUpdateInfo.UpdateProgress,
                () => UpdateProgress);

            yield return Bind(
                () => _antivirusUpdateInfo.UpdateState,
                () => HasProgress);

            // Ties the snooze percentage to resume time changes only. The elapsed part is
            // recomputed only when the property is read again.
            yield return Bind(
                () => _onAccessScanManager.ResumeTime,
                () => ResumePercentage);

            yield return Bind(
                () => _antivirusStatusInfo.EngineState,
                () => ScanNowDisabledTooltip);

            yield return Bind(
                () => _antivirusUpdateInfo.UpdateState,
                () => ScanNowDisabledTooltip);

            // Lets the VPN entry appear or disappear when the cohort-dependent flag changes after
            // construction.
            yield return Bind(
                () => _cohortDependantFeatures.IsUltraVpnAvailable,
                () => IsVpnVisible);
        }

        /// <summary>
        /// The null checks cover a banner timer that was never created. Timer.Dispose may be called
        /// again on a timer its callback already disposed.
        /// </summary>
        public void Dispose()
        {
            _expirationBannerTimer?.Dispose();
            _premiumStatusTimer?.Dispose();
        }
        #endregion
    }
}
