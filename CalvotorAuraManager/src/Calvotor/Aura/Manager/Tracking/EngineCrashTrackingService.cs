/*
 * Watches the engine's Windows service and reports crashes. Initialize subscribes to state changes
 * and runs one check at once; each later change runs the same check. When the installation state
 * is known and the service is not running, one background check is queued per non-running period.
 * After a short wait, that check looks for a matching service-termination entry in the System
 * event log. If it finds one, it logs an error and tracks an EngineCrashEvent with the service's
 * Win32 exit code.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Calvotor.Aura.Manager.State;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Common.Extensions;
using Foundation.Common.Threading;
using Foundation.Common.Time;
using Foundation.Composition;
using Foundation.Interop.Service;
using Foundation.Service;
using Foundation.Tracking;
using Foundation.Tracking.Declarative;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;

namespace Calvotor.Aura.Manager.Tracking;

[EventMetadata("other_report")]
internal class EngineCrashEvent
{
    [JsonProperty("action")]
    public string Action { get; init; }

    [JsonProperty("exit_code")] 
    public int? ExitCode { get; init; }
}

internal class EngineCrashTrackingService : IContainerScopeService, IDisposable, IAsyncDisposable
{
    /// <summary>
    /// Only entries with one of these two event IDs count as a crash entry.
    /// </summary>
    private const int ServiceTerminatedWithActionEventId = 7031;
    private const int ServiceTerminatedUnexpectedlyEventId = 7034;

    private readonly ILogger _logger;
    /// <summary>
    /// Gives how far before the stop time an entry may be stamped: a stop at T+40 s accepts entries
    /// from T+10 s on.
    /// </summary>
    private static readonly TimeSpan CrashLookbackWindow = TimeSpan.FromSeconds(30);
    private readonly IEngineInstallationProvider _engineInstallationProvider;
    private readonly ICalendarTimeService _calendarTimeService;
    private readonly IMetaEventTracker _eventTracker;
    private readonly ITaskQueue _taskQueue;

    private readonly ITaskQueueOwnershipToken _taskQueueOwnershipToken;
    private readonly ServiceStatusWatcher _serviceStatusWatcher;
    /// <summary>
    /// This is 1 while a crash check is queued for the current non-running period and 0 otherwise;
    /// it is changed only through Interlocked.
    /// </summary>
    private int _crashCheckQueued;

    public EngineCrashTrackingService(
        ILogger<EngineCrashTrackingService> logger,
        IEngineInstallationProvider engineInstallationProvider,
        ICalendarTimeService calendarTimeService,
        IMetaEventTracker eventTracker)
    {
        _serviceStatusWatcher = new ServiceStatusWatcher(EngineCrashStrings.EngineServiceName);
        Check.NotNull(logger, nameof(logger));
        Check.NotNull(engineInstallationProvider, nameof(engineInstallationProvider));
        Check.NotNull(calendarTimeService, nameof(calendarTimeService));
        Check.NotNull(eventTracker, nameof(eventTracker));

        _logger = logger;
        _engineInstallationProvider = engineInstallationProvider;
        _calendarTimeService = calendarTimeService;
        _eventTracker = eventTracker;

        // The ownership token controls the queue's lifetime, and both Dispose methods release it
        // through that token.
        _taskQueue = TaskQueueFactory.CreateWithLogging(EngineCrashStrings.TaskQueueName, out _taskQueueOwnershipToken);
    }
        
    public void Initialize()
    {
        // Subscribing before the first check means a change that comes in during it is still
        // handled; the flag stops a second check from being queued.
        _serviceStatusWatcher.StateChange += OnServiceStateChanged;
        ValidateEngineCrashed();
    }

    public void Dispose()
    {
        _serviceStatusWatcher.Dispose();
        ((IDisposable)_taskQueueOwnershipToken).Dispose();
    }
        
    public async ValueTask DisposeAsync()
    {
        _serviceStatusWatcher.Dispose();
        await ((IAsyncDisposable)_taskQueueOwnershipToken).DisposeAsync().ConfigureAwait(false);
    }
        
    private async Task TrackCrashAsync(DateTimeOffset stoppedAt, int exitCode, CancellationToken token)
    {
        // The log is read only after this 5 s wait, so an entry written just after the stop can
        // still match. If the token is cancelled, the delay throws and nothing is tracked.
        await Task.Delay(TimeSpan.FromSeconds(5), token).ConfigureAwait(false);

        if (HasCrashEntry(stoppedAt))
        {
            _logger.LogError(EngineCrashStrings.EngineCrashedMessage, EngineCrashStrings.EngineCrashedArgument, exitCode);
            _eventTracker.Track(new EngineCrashEvent
            {
                Action = EngineCrashStrings.CrashAction,
                ExitCode = exitCode
            });
        }
    }

    private bool HasCrashEntry(DateTimeOffset stoppedAt)
    {
        // Every log returned here is disposed in the finally block, on each return path.
        var eventLogs = EventLog.GetEventLogs();
        try
        {
            var systemLog = eventLogs.FirstOrDefault(y => y.Log == EngineCrashStrings.SystemLogName);

            if (systemLog == null)
            {
                _logger.LogError(EngineCrashStrings.EventLogNotFoundMessage, EngineCrashStrings.EventLogNotFoundArgument);
                return false;
            }

            var entries = systemLog.Entries.Cast<EventLogEntry>();
            var cutoffDate = stoppedAt - CrashLookbackWindow;
            // Scans newest first and stops at the first entry where the ID, cutoff time and an
            // exact replacement-string match all hold.
            return entries.Reverse().Any(x =>
                x.EventID is ServiceTerminatedWithActionEventId or ServiceTerminatedUnexpectedlyEventId && 
                x.TimeGenerated >= cutoffDate &&
                x.ReplacementStrings.Contains(EngineCrashStrings.EngineServiceDisplayName));
        }
        finally
        {
            eventLogs.DisposeAll();
        }
    }

    private void ValidateEngineCrashed()
    {	
        // With an unknown installation nothing happens, and the flag is left unchanged.
        if (_engineInstallationProvider.InstallationState == EngineInstallationState.Unknown)
        {
            return;
        }

        if (_serviceStatusWatcher.State == ServiceState.Running)
        {
            // Clearing the flag while running lets the next stop queue a fresh check.
            Interlocked.Exchange(ref _crashCheckQueued, 0);
            return;
        }

        // Exchange returns the previous value, so only the first caller in a non-running period
        // goes on to queue a check.
        if (Interlocked.Exchange(ref _crashCheckQueued, 1) == 1)
        {
            return;
        }
			
        // The stop time and exit code are captured now, before the queue delay, so the lookback is
        // measured from when the stop was seen.
        var stoppedAt = _calendarTimeService.GetCurrent();
        var exitCode = _serviceStatusWatcher.Win32ExitCode;
        _taskQueue.WithOperationName(EngineCrashStrings.OperationName).Enqueue(token => TrackCrashAsync(stoppedAt, exitCode, token));
    }
    
    private void OnServiceStateChanged(object sender, ValueChangedEventArgs<ServiceState> e)
    {
        ValidateEngineCrashed();
    }
}
