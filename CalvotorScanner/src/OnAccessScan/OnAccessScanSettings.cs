/*
 * Keeps the on-access scan setting (enabled, disabled, or paused until a set time) in memory and
 * in the data container, and raises StateChanged and PausedInfoChanged when either value changes.
 * Initialize must run first: it reads back the stored setting and paused info, falls back to
 * Enable for invalid combinations, and schedules the resume again for a stored pause.
 * DisableForAsync and EnableAsync take the lock and go through three internal transitions. Each
 * transition sets State, then replaces the scheduled resume operation and the paused info. A pause
 * schedules a one-shot calendar operation that re-enables scanning at the resume time.
 */
using System;
using System.Threading.Tasks;
using Calvotor.Abstractions.OnAccessScan;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Common.Data;
using Foundation.Common.Data.Persistence;
using Foundation.Common.Diagnostics;
using Foundation.Common.Time;
using Foundation.Composition;
using Foundation.Logging;
using Microsoft.Extensions.Logging;
using Suite.Common.Scheduling;
using Suite.Service.Scheduling;

namespace Calvotor.Scanner.OnAccessScan;

[DependsOnKeyedServices(typeof(IDataContainer), OnAccessScanSettingKeys.Id.Setting)]
[DependsOnKeyedServices(typeof(IDataContainer), OnAccessScanSettingKeys.Id.PausedInfo)]
internal sealed class OnAccessScanSettings : IOnAccessScanSettingProvider, IOnAccessScanSettingControls, IInitializable
{
    private readonly ILogger _logger;
    private readonly ICalendarTimeService _systemTimeService;
    private readonly ICalendarScheduler _calendarScheduler;

    /// <summary>
    /// _setting is written on each State change and read back by RestoreState; _pausedInfo is the
    /// backing store for PausedInfo itself, read on every get.
    /// </summary>
    private readonly Valuable<AvOnAccessScanSettingState> _setting;
    private readonly Valuable<AvOnAccessScanPausedInfo> _pausedInfo;

    /// <summary>
    /// Serializes Initialize, DisableForAsync and EnableAsync so their transitions do not
    /// interleave.
    /// </summary>
    private readonly object _lock = new();

    /// <summary>
    /// In-memory copy of the setting; the State setter compares against it, so assigning the same
    /// value again does not log, persist or raise StateChanged.
    /// </summary>
    private AvOnAccessScanSettingState _state;
    private IScheduledOperation? _scheduledResumeOperation;
    private bool _isInitialized;

    public OnAccessScanSettings(
        ILogger<OnAccessScanSettings> logger,
        IDataContainer dataContainer,
        ICalendarTimeService calendarTimeService,
        ICalendarScheduler calendarScheduler
    )
    {
        Check.NotNull(logger, nameof(logger));
        Check.NotNull(dataContainer, nameof(dataContainer));
        Check.NotNull(calendarTimeService, nameof(calendarTimeService));
        Check.NotNull(calendarScheduler, nameof(calendarScheduler));

        _logger = logger;
        _systemTimeService = calendarTimeService;
        _calendarScheduler = calendarScheduler;

        _setting = dataContainer.CreateValuable(OnAccessScanSettingKeys.Setting, AvOnAccessScanSettingState.Enable);
        _pausedInfo = dataContainer.CreateValuable(OnAccessScanSettingKeys.PausedInfo, AvOnAccessScanPausedInfo.Empty);
    }

    public event EventHandler? StateChanged;
    public event EventHandler? PausedInfoChanged;

    public AvOnAccessScanSettingState State
    {
        get => _state;
        private set
        {
            if (_state == value)
            {
                return;
            }

            _logger.Info(OnAccessScan.Log.SettingChanged, _state, value);

            _state = value;
            RememberState(_state); // persist state
            StateChanged.SafeInvoke(this);
        }
    }

    public AvOnAccessScanPausedInfo PausedInfo
    {
        get => _pausedInfo.Value;
        private set
        {
            if (_pausedInfo.Value != value)
            {
                _pausedInfo.Value = value;
                PausedInfoChanged.SafeInvoke(this);
            }
        }
    }

    private IScheduledOperation? ScheduledResumeOperation
    {
        get => _scheduledResumeOperation;
        // Assigning cancels the previously scheduled operation first, so setting null cancels a
        // pending resume and a new operation replaces the old timer instead of adding a second
        // one.
        set
        {
            _scheduledResumeOperation?.Cancel();
            _scheduledResumeOperation = value;
        }
    }

    /// <summary>
    /// Must run before DisableForAsync, which throws InvalidOperationException otherwise;
    /// EnableAsync does not make this check.
    /// </summary>
    public void Initialize()
    {
        lock (_lock)
        {
            RestoreState();
            _isInitialized = true;
        }
    }

    public Task DisableForAsync(TimeSpan duration)
    {
        this.Trace(duration);
        lock (_lock)
        {
            EnsureInitialized();

            // InfiniteTimeSpan means disable with no resume time; any other duration becomes a
            // timed pause.
            if (duration == System.Threading.Timeout.InfiniteTimeSpan)
            {
                DisableInternal();
            }
            else
            {
                var pausedAt = _systemTimeService.GetCurrent();
                // For example, pausing at 10:00 for 30 minutes gives ResumeAt 10:30, when the
                // scheduled operation calls EnableInternal.
                var resumeAt = pausedAt + duration;
                var pausedInfo = new AvOnAccessScanPausedInfo
                {
                    PausedAt = pausedAt,
                    ResumeAt = resumeAt
                };
                PauseInternal(pausedInfo);
            }
        }

        return Task.CompletedTask;
    }

    public Task EnableAsync()
    {
        this.Trace();
        lock (_lock)
        {
            EnableInternal();
        }

        return Task.CompletedTask;
    }

    private void RememberState(AvOnAccessScanSettingState state)
    {
        this.Trace(state);
        _setting.Value = state;
    }

    private void RestoreState()
    {
        this.Trace();

        var state = _setting.Value;
        // Any stored value outside the three known states falls back to Enable.
        if (state is not (AvOnAccessScanSettingState.Enable or
            AvOnAccessScanSettingState.Disable or
            AvOnAccessScanSettingState.Pause))
        {
            _logger.Warn(OnAccessScan.Log.InvalidSettingValueWasFoundInDatabase, state);
            state = AvOnAccessScanSettingState.Enable;
        }

        var pausedInfo = PausedInfo;
        // A stored Pause without paused info has no resume time to schedule, so it also falls back
        // to Enable.
        if (state == AvOnAccessScanSettingState.Pause && pausedInfo == AvOnAccessScanPausedInfo.Empty)
        {
            _logger.Warn(OnAccessScan.Log.InvalidPausedInfoWasFoundInDatabase, state);
            state = AvOnAccessScanSettingState.Enable;
        }

        switch (state)
        {
            case AvOnAccessScanSettingState.Disable:
                DisableInternal();
                break;
            case AvOnAccessScanSettingState.Enable:
                EnableInternal();
                break;
            case AvOnAccessScanSettingState.Pause:
                // Schedules the resume again from the stored ResumeAt, so a restored pause still
                // ends at its original time.
                PauseInternal(pausedInfo);
                break;
            default:
                // Not reachable, because state was narrowed to the three handled values above.
                throw new NotImplementedException();
        }
    }

    private void EnableInternal()
    {
        this.Trace(State);

        // The State setter persists the value and raises StateChanged; an exception there is
        // logged and reported, not propagated to the caller.
        try
        {
            State = AvOnAccessScanSettingState.Enable;
        }
        catch (Exception exception)
        {
            _logger.Error(OnAccessScan.Log.UnhandledExceptionHasBeenOccurred, exception);
            exception.Report();
        }
        finally
        {
            // Runs even when setting State failed: it cancels any pending resume and clears the
            // paused info. StateChanged handlers have already run, so they still saw the previous
            // PausedInfo.
            ScheduledResumeOperation = null;
            PausedInfo = AvOnAccessScanPausedInfo.Empty;
        }
    }

    private void DisableInternal()
    {
        this.Trace(State);

        try
        {
            State = AvOnAccessScanSettingState.Disable;
        }
        catch (Exception exception)
        {
            _logger.Error(OnAccessScan.Log.UnhandledExceptionHasBeenOccurred, exception);
            exception.Report();
        }
        finally
        {
            ScheduledResumeOperation = null;
            PausedInfo = AvOnAccessScanPausedInfo.Empty;
        }
    }

    /// <summary>
    /// Pausing while already paused leaves State unchanged and raises no StateChanged. It still
    /// cancels the old resume, schedules a new one and stores the new paused info, which raises
    /// PausedInfoChanged if the value differs.
    /// </summary>
    private void PauseInternal(AvOnAccessScanPausedInfo onAccessScanPausedInfo)
    {
        var (pausedAt, resumeAt) = onAccessScanPausedInfo;
        this.Trace(pausedAt, resumeAt, State);

        try
        {
            State = AvOnAccessScanSettingState.Pause;
        }
        catch (Exception exception)
        {
            _logger.Error(OnAccessScan.Log.UnhandledExceptionHasBeenOccurred, exception);
            exception.Report();
        }
        finally
        {
            // When the one-shot callback fires, it runs EnableInternal, which cancels this
            // operation and clears the paused info.
            ScheduledResumeOperation = _calendarScheduler
                .Schedule(ScheduleRule.Once(resumeAt), () => EnableInternal());
            PausedInfo = onAccessScanPausedInfo;
        }
    }

    private void EnsureInitialized()
    {
        if (!_isInitialized)
        {
            throw new InvalidOperationException("OnAccessScanSettings is not initialized.");
        }
    }
}
