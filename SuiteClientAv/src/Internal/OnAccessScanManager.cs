/*
 * Mirrors the on-access scan state pushed by the service and sends enable and disable commands to
 * it. The constructor subscribes to two callback streams. State callbacks overwrite the five
 * status properties. Pause-info callbacks set or clear the scheduled pause and resume times and
 * start or stop a one-second timer. The timer only re-raises the change notice for the computed
 * ResumeTime, so bound readers see a countdown. Commands never set properties directly; new values
 * arrive only through later callbacks.
 */
using Foundation.Common.Reactive;
using System;
using System.Threading;
using System.Threading.Tasks;
using Foundation;
using Calvotor.Abstractions;
using Calvotor.Abstractions.Engine;
using Calvotor.Abstractions.OnAccessScan;
using NLog;
using Suite.Common;
using Suite.Common.Av.Communication.Commands;
using Suite.Common.Av.Communication.Callbacks;
using Foundation.Common;
using Foundation.Composition;
using Foundation.Rpc.Client;
using LogLevel = NLog.LogLevel;

namespace Suite.Client.Av.Internal;

internal sealed class OnAccessScanManager : NotifyPropertyChanged, IOnAccessScanManager, IDisposable {
  private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

  private readonly IServiceManagement _services;
  private readonly DisposableBag _disposables = new DisposableBag();
  private readonly System.Threading.Timer _scheduleUpdateTimer;
  private bool _canBeEnabled;
  private AvOnAccessDisabledReason _disabledReason;
  private OnAccessEngineState _engineState;
  private AvOnAccessScanState _scanState;
  private AvOnAccessScanSettingState _scanSettingState;
  private DateTimeOffset? _nextResumeTime;
  private DateTimeOffset? _scheduledResumeTime;

  public OnAccessScanManager(IServiceManagement services, ICallbackObservable callbackObservable) {
    Foundation.Annotations.Check.NotNull(services, nameof(services));
    Foundation.Annotations.Check.NotNull(callbackObservable, nameof(callbackObservable));

    _services = services;
    // Created stopped, with infinite due time and period, so it ticks only after a pause schedule
    // arrives.
    _scheduleUpdateTimer = new System.Threading.Timer(OnUpdateScheduleTimer, null, Timeout.InfiniteTimeSpan, Timeout.InfiniteTimeSpan);
    // Both subscriptions go into the bag, so Dispose unsubscribes them together.
    _disposables.Add(callbackObservable.GetObservable<OnAccessScanStateCallback>().Subscribe(HandleStateChanged));
    _disposables.Add(callbackObservable.GetObservable<OnAccessScanPausedInfoCallback>().Subscribe(HandleScheduleChanged));
  }

  public TimeSpan? ResumeTime {
    // Recomputed on every read, e.g. resume at 10:05:00 read at 10:04:30 gives 30 seconds; it goes
    // negative once the resume time has passed and no clearing callback has arrived.
    get { return (ScheduledResumeTime == null) ? (TimeSpan?)null : ScheduledResumeTime.Value - DateTimeOffset.Now; }
  }

  public bool CanBeEnabled {
    get { return _canBeEnabled; }
    private set { SetProperty(ref _canBeEnabled, value); }
  }

  public AvOnAccessDisabledReason DisabledReason {
    get { return _disabledReason; }
    private set { SetProperty(ref _disabledReason, value); }
  }

  public OnAccessEngineState EngineState {
    get { return _engineState; }
    private set { SetProperty(ref _engineState, value); }
  }

  public AvOnAccessScanState ScanState {
    get { return _scanState; }
    private set { SetProperty(ref _scanState, value); }
  }

  public AvOnAccessScanSettingState ScanSettingState {
    get { return _scanSettingState; }
    private set { SetProperty(ref _scanSettingState, value); }
  }

  /// <summary>
  /// Holds the PausedAt value of the latest pause-info callback.
  /// </summary>
  public DateTimeOffset? ScheduledPausedTime {
    get { return _nextResumeTime; }
    private set { SetProperty(ref _nextResumeTime, value); }
  }

  public DateTimeOffset? ScheduledResumeTime {
    get { return _scheduledResumeTime; }
    private set { SetProperty(ref _scheduledResumeTime, value); }
  }

  public async Task DisableForAsync(TimeSpan duration) {
    try {
      using var _ = DurationTracker.DebugDuration(typeof(OnAccessScanManager));
      // Local properties stay unchanged here; they follow only when the service sends the matching
      // callbacks.
      await _services.ExecuteAsync(new DisableOnAccessScanCommand(duration)).ConfigureAwait(false);
    }
    catch (ServiceCommunicationException) {
      // the WCF communcation has an issue, we'll ignore it, the next time the required property is queried,
      // or if one of the events fires again we'll get the correct state
      // we could log it, but it would be cluttered
    }
  }

  public async Task EnableAsync() {
    try {
      await _services.ExecuteAsync(new EnableOnAccessScanCommand()).ConfigureAwait(false);
    }
    catch (ServiceCommunicationException) {
      // the WCF communcation has an issue, we'll ignore it, the next time the required property is queried,
      // or if one of the events fires again we'll get the correct state
      // we could log it, but it would be cluttered
    }
  }

  public void Dispose() {
    // Subscriptions are released before the timer, so later callbacks no longer call Change on a
    // disposed timer.
    _disposables.Dispose();
    _scheduleUpdateTimer.Dispose();
  }

  private void HandleStateChanged(OnAccessScanStateCallback callback) {
    Logger.Trace($"{nameof(OnAccessScanManager)} got state {callback}");

    // Each value is copied from the callback on every notification, through the change-notifying
    // setters.
    CanBeEnabled = callback.CanBeEnabled;
    DisabledReason = callback.DisabledReason;
    EngineState = callback.EngineState;
    ScanState = callback.ScanState;
    ScanSettingState = callback.ScanSettingState;
  }

  private void HandleScheduleChanged(OnAccessScanPausedInfoCallback e) {
    // Pause info equal to Empty means nothing is scheduled, so both times are cleared and the
    // countdown stops.
    if (e.PausedInfo == AvOnAccessScanPausedInfo.Empty) {
      ScheduledPausedTime = null;
      ScheduledResumeTime = null;
      StopUpdatingScheduleTimer();
    }
    else {
      ScheduledPausedTime = e.PausedInfo.PausedAt;
      ScheduledResumeTime = e.PausedInfo.ResumeAt;
      // Restarting the timer on each schedule update makes it tick at once and then every second.
      StartUpdatingScheduleTimer();
    }
  }

  private void OnUpdateScheduleTimer(object state) {
    // Runs on the timer's thread-pool thread, so change handlers for ResumeTime are called there.
    RaisePropertyChanged(nameof(ResumeTime));
  }

  // Updates the time when the OasScan will be reactivated when the paused time is known
  private void StartUpdatingScheduleTimer() {
    _scheduleUpdateTimer.Change(TimeSpan.Zero, TimeSpan.FromSeconds(1));
  }

  private void StopUpdatingScheduleTimer() {
    _scheduleUpdateTimer.Change(Timeout.InfiniteTimeSpan, Timeout.InfiniteTimeSpan);
    // A final notice lets readers see ResumeTime turn null after the times were cleared.
    RaisePropertyChanged(nameof(ResumeTime));
  }
}
