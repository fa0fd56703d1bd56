/*
 * Keeps scheduled items in a shared timetable and drives them with a single one-shot timer.
 * Schedule adds an item stamped with the current calendar time and re-arms the timer. When the
 * timer fires, every due item is handed to a logging task queue and marked executed, and the timer
 * is armed again for the next event. The delay is recomputed under a lock from the timetable and
 * clamped to between zero and thirty days. Each returned handle can cancel its item, which re-arms
 * the timer, and reports when the timetable removes that item.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Composition.Lifetimes;
using Foundation.Sdk.Composition;
using Foundation.Common;
using Foundation.Common.Reactive;
using Foundation.Common.Threading;
using ITimer = Foundation.Common.Threading.ITimer;
using Foundation.Common.Time;
using NLog;
using Suite.Common.Scheduling;

namespace Suite.Service.Scheduling.Internal;

internal sealed class CalendarScheduler : ICalendarScheduler, IAsyncDisposable, IDisposable
{
    private readonly ICalendarTimeService _calendarTimeService;
    private readonly ScheduleTimetable _timetable;

    private readonly ITaskQueue _taskQueue;
    private readonly ITaskQueueOwnershipToken _taskQueueOwnershipToken;

    private readonly ITimer _timer;
    private readonly object _timerLock = new object();

    public CalendarScheduler(ICalendarTimeService calendarTimeService, ScheduleTimetable timetable, IFactory<ITimer> timerFactory)
    {
        Check.NotNull(calendarTimeService, nameof(calendarTimeService));
        Check.NotNull(timetable, nameof(timetable));
        Check.NotNull(timerFactory, nameof(timerFactory));

        _calendarTimeService = calendarTimeService;
        _timetable = timetable;

        // The queue runs the item functions; the ownership token is what both dispose methods
        // release to shut it down.
        _taskQueue = TaskQueueFactory.CreateWithLogging("CalendarScheduler", out _taskQueueOwnershipToken);

        _timer = timerFactory.CreateTransient();
        _timer.Initialize(OnTimerElapsed);
    }

    public IScheduledOperation Schedule(ScheduleRule rule, Func<CancellationToken, Task> taskFunc)
    {
        Check.NotNull(rule, nameof(rule));
        Check.NotNull(taskFunc, nameof(taskFunc));
        using var _ = DurationTracker.DebugDuration(typeof(CalendarScheduler), TimeSpan.Zero, "Scheduling rule", rule);
        var currentTime = _calendarTimeService.GetCurrent();
        var scheduledItem = new ScheduledItem(rule, currentTime, taskFunc);
        _timetable.Schedule(scheduledItem);
        // Re-arming after insertion lets a new item that falls before the current wake-up time
        // shorten the wait.
        UpdateTimer();

        return new ScheduledOption(this, _timetable, scheduledItem);
    }

    public async ValueTask DisposeAsync()
    {
        // The timer is stopped before the queue is released so a late elapse does not enqueue into
        // a queue being torn down.
        _timer.Dispose();
        await _taskQueueOwnershipToken.DisposeAsync()
                                      .ConfigureAwait(false);
    }

    public void Dispose()
    {
        _timer.Dispose();
        _taskQueueOwnershipToken.Dispose();
    }

    private void OnTimerElapsed()
    {
        ExecuteDueItems();
        UpdateTimer();
    }

    private void UpdateTimer()
    {
        lock (_timerLock)
        {
            var timeToWait = GetTimerWaitTime();

            _log.Trace(CultureInfo.InvariantCulture, "Update timer to timeToWait={0}", timeToWait);
            // An infinite period makes the timer fire once; OnTimerElapsed calls UpdateTimer again
            // to set the next delay.
            _timer.Change(timeToWait, Timeout.InfiniteTimeSpan);
        }
    }

    private static readonly TimeSpan MaxTimeToWait = TimeSpan.FromDays(30);

    private TimeSpan GetTimerWaitTime()
    {
        // Items that are already due give a zero wait, so the timer fires at once and
        // ExecuteDueItems picks them up.
        if (_timetable.EnumerateDueItems().Any())
            return TimeSpan.Zero;

        var closestEventDate = _timetable.GetClosestEventDate();
        var currentTime = _calendarTimeService.GetCurrent();
        var result = closestEventDate - currentTime;
        // Example: an event 45 days away yields a 30-day wait, after which the elapse finds
        // nothing due and recomputes 15 days; an event already past yields zero.
        if (result > MaxTimeToWait)
            result = MaxTimeToWait;
        if (result < TimeSpan.Zero)
            result = TimeSpan.Zero;

        return result;
    }

    private void ExecuteDueItems()
    {
        _log.Trace("Executing due items");

        foreach (var scheduledItem in _timetable.EnumerateDueItems())
        {
            _log.Trace(CultureInfo.InvariantCulture, "Enqueueing value from timetable, scheduledItem.Rule={0}", scheduledItem.Rule);

            _taskQueue.WithOperationName("Execute scheduled item")
                      .Enqueue(scheduledItem.TaskFunc);
            // The timetable is told about each item as soon as its function is enqueued, not when
            // that function finishes.
            _timetable.Executed(scheduledItem);
        }
    }

    private static readonly ILogger _log = NLog.LogManager.GetCurrentClassLogger();

    /// <summary>
    /// Handle returned by Schedule; its stale sequence filters ScheduledItemRemoved to this
    /// handle's item and emits the handle itself, subscribing to the event only while observed.
    /// </summary>
    private sealed class ScheduledOption : IScheduledOperation
    {
        private readonly CalendarScheduler _owner;
        private readonly ScheduleTimetable _timetable;
        private readonly ScheduledItem _item;
        private readonly IObservable<IScheduledOperation> _staleObservable;

        public ScheduledOption(CalendarScheduler owner, ScheduleTimetable timetable, ScheduledItem item)
        {
            _owner = owner;
            _timetable = timetable;
            _item = item;
            _staleObservable = Observable.FromEvent<ValueEventArgs<ScheduledItem>>(eventHandler => timetable.ScheduledItemRemoved += eventHandler

                                                                                  , eventHandler => timetable.ScheduledItemRemoved -= eventHandler)
                                         .Where(e => e.Value == item)
                                         .Select(e => this);
        }

        public IObservable<IScheduledOperation> StaleObservable => _staleObservable;

        public ScheduleRule Rule => _item.Rule;
        public bool Stale => _item.Stale;

        public void Cancel()
        {
            // The timer is re-armed only when the timetable reports that the item was actually
            // cancelled.
            if (_timetable.Cancel(_item))
                _owner.UpdateTimer();
        }
    }
}
