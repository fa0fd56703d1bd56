using System;
using System.Collections.Generic;
using Foundation.Annotations;
using Foundation.Common.Time;
using Suite.Common.Scheduling;

namespace Suite.Service.Scheduling.Internal;

/// <summary>
/// Keeps track of the last execution time of scheduled items, this is used to
/// derive its next occurrence
/// </summary>
internal sealed class ScheduleExecutionHistory
{
    /// <summary>
    /// Supplies the "now" recorded as an item's last execution time.
    /// </summary>
    private readonly ICalendarTimeService _calendarTimeService;

    /// <summary>
    /// Keyed by record value equality, so equal items share one entry. Only recurrent items are
    /// ever added.
    /// </summary>
    private readonly Dictionary<ScheduledItem, DateTimeOffset> _lastExecutionTimes;

    private readonly object _syncRoot;

    /// <summary>
    /// Initializes a new instance of the <see cref="ScheduleExecutionHistory"/> class.
    /// </summary>
    /// <param name="calendarTimeService">The ICalendarTimeService.</param>
    public ScheduleExecutionHistory(ICalendarTimeService calendarTimeService)
    {
        Check.NotNull(calendarTimeService, "calendarTimeService");
        _calendarTimeService = calendarTimeService;
        _lastExecutionTimes = new Dictionary<ScheduledItem, DateTimeOffset>();
        _syncRoot = new object();
    }

    /// <summary>
    /// This method notifies about execution of a scheduled item in order to update its last execution time
    /// </summary>
    /// <param name="scheduledItem">The ScheduledItem.</param>
    public void Executed(ScheduledItem scheduledItem)
    {
        Check.NotNull(scheduledItem, "scheduledItem");
        // One-off items keep no history; their due time is always measured from the current time
        // instead.
        if (scheduledItem.Rule.IsRecurrent())
        {
            lock (_syncRoot)
            {
                // Records the clock time of the call, not the planned time, so drift in execution
                // delays later runs.
                _lastExecutionTimes[scheduledItem] = _calendarTimeService.GetCurrent();
            }
        }
    }

    /// <summary>
    /// Returns the last execution time of a particular item. If the task has never been executed, it returns
    /// the creation time.
    /// </summary>
    /// <param name="scheduledItem">The ScheduledItem.</param>
    /// <returns>The last execution time.</returns>
    public DateTimeOffset? GetLastExecutedTime(ScheduledItem scheduledItem)
    {
        Check.NotNull(scheduledItem, "scheduledItem");
        // Null tells the caller to use its own "now" as the base, which one-off rules need.
        if (!scheduledItem.Rule.IsRecurrent())
        {
            return null;
        }

        lock (_syncRoot)
        {
            // Before the first run, the schedule time is the base. For example, an item scheduled
            // at 10:00 with a five-minute interval is first due at 10:05.
            return _lastExecutionTimes.TryGetValue(scheduledItem, out var value) ? value : scheduledItem.ScheduleTime;
        }
    }
}
