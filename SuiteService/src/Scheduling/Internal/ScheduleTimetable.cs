using System;
using System.Collections.Generic;
using System.Linq;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Common.Time;
using Suite.Common.Scheduling;

namespace Suite.Service.Scheduling.Internal;

/// <summary>
/// Provides access to all scheduled items. This class is thread-safe.
/// </summary>
internal sealed class ScheduleTimetable
{
    private readonly ICalendarTimeService _calendarTimeService;

    private readonly ScheduleExecutionHistory _executionHistory;

    /// <summary>
    /// Guarded by _syncRoot. Duplicates are allowed because Add does no check.
    /// </summary>
    private readonly List<ScheduledItem> _scheduledItems;

    private readonly object _syncRoot;

    /// <summary>
    /// Initializes a new instance of the <see cref="ScheduleTimetable"/> class.
    /// </summary>
    /// <param name="calendarTimeService">The ICalendarTimeService.</param>
    /// <param name="scheduleExecutionHistory">The ScheduleExecutionHistory.</param>
    public ScheduleTimetable(ICalendarTimeService calendarTimeService, ScheduleExecutionHistory scheduleExecutionHistory)
    {
        Check.NotNull(calendarTimeService, "calendarTimeService");
        Check.NotNull(scheduleExecutionHistory, "scheduleExecutionHistory");
        _calendarTimeService = calendarTimeService;
        _executionHistory = scheduleExecutionHistory;
        _scheduledItems = new List<ScheduledItem>();
        _syncRoot = new object();
    }

    /// <summary>
    /// Called when a scheduled item has been removed from the timetable.
    /// The removal can be explicit due to Cancel or as a side-effect of
    /// enumerating items that are due.
    /// </summary>
    public event EventHandler<ValueEventArgs<ScheduledItem>> ScheduledItemRemoved;

    /// <summary>
    /// Schedules an item. The item maybe due immediately if the schedule
    /// rule specifies a relative offset.
    /// </summary>
    /// <param name="scheduledItem">The scheduled item.</param>
    public void Schedule(ScheduledItem scheduledItem)
    {
        Check.NotNull(scheduledItem, "scheduledItem");
        lock (_syncRoot)
        {
            _scheduledItems.Add(scheduledItem);
        }
    }

    /// <summary>
    /// Returns all items that are due for execution. The definition of due is
    /// relative to the current time that is returned by the calendar time service.
    /// </summary>
    /// <returns>All items that are due for execution.</returns>
    public IEnumerable<ScheduledItem> EnumerateDueItems()
    {
        // Read once so every item is judged against the same instant.
        DateTimeOffset now = _calendarTimeService.GetCurrent();
        lock (_syncRoot)
        {
            // The array is built inside the lock so callers never iterate the live list. History
            // takes its own lock here, always in this order: timetable first, then history.
            return _scheduledItems.Where(item =>
            {
                DateTimeOffset? lastExecuted = _executionHistory.GetLastExecutedTime(item);
                DateTimeOffset next = item.Rule.GetNextExecutionTime(lastExecuted.GetValueOrDefault(now));
                // An item is due when its next run time is at or before now, not strictly after.
                return now >= next;
            }).ToArray();
        }
    }

    public void Executed(ScheduledItem scheduledItem)
    {
        Check.NotNull(scheduledItem, "scheduledItem");
        // A one-off item leaves the timetable once run and raises ScheduledItemRemoved.
        if (!scheduledItem.Rule.IsRecurrent())
        {
            RemoveItem(scheduledItem);
        }

        // Called after removal; the history ignores one-off items anyway.
        _executionHistory.Executed(scheduledItem);
    }

    /// <summary>
    /// Cancels a scheduled item.
    /// </summary>
    /// <param name="scheduledItem">The item to cancel.</param>
    /// <returns>The boolean value indicating if the item was canceled.</returns>
    public bool Cancel(ScheduledItem scheduledItem)
    {
        Check.NotNull(scheduledItem, "scheduledItem");
        return RemoveItem(scheduledItem);
    }

    /// <summary>
    /// Gets the closest event date time among all items.
    /// </summary>
    /// <returns>The closest event date time.</returns>
    public DateTimeOffset GetClosestEventDate()
    {
        DateTimeOffset now = _calendarTimeService.GetCurrent();
        DateTimeOffset closest;
        lock (_syncRoot)
        {
            // Every item is measured from now, not from its last run, so recurring items may
            // report a time that differs from EnumerateDueItems.
            closest = (from item in _scheduledItems
                       select item.Rule.GetNextExecutionTime(now)).OrderBy((DateTimeOffset item) => item).FirstOrDefault();
            // An empty timetable gives default, which maps to MaxValue. A rule that itself returns
            // default is also treated as "no event".
            closest = (closest != default(DateTimeOffset)) ? closest : DateTimeOffset.MaxValue;
        }

        return closest;
    }

    private bool RemoveItem(ScheduledItem scheduledItem)
    {
        bool removed = false;
        lock (_syncRoot)
        {
            // Remove uses record equality, so it drops the first item equal in value, not
            // necessarily the same instance.
            removed = _scheduledItems.Remove(scheduledItem);
        }

        // Marking stale and raising the event happen outside the lock, so handlers can call back
        // into the timetable without deadlock. Only a real removal notifies.
        if (removed)
        {
            scheduledItem.Stale = true;
            ScheduledItemRemoved?.Invoke(this, new ValueEventArgs<ScheduledItem>(scheduledItem));
        }

        return removed;
    }
}
