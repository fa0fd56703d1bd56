using System;
using System.Threading;
using System.Threading.Tasks;
using Foundation.Annotations;
using Suite.Common.Scheduling;

namespace Suite.Service.Scheduling.Internal;

/// <summary>
/// Represents an item that has been scheduled. This describes a scheduling
/// rule along with a function to call for an execution of that rule.
/// </summary>
internal sealed record ScheduledItem
{
    /// <summary>
    /// Set once at construction; used as the base for the first run of a recurring rule until an
    /// execution is recorded.
    /// </summary>
    private readonly ScheduleRule _rule;

    private readonly DateTimeOffset _scheduleTime;

    /// <summary>
    /// As a record, equality and hash code cover every field, including this flag. Setting it
    /// changes how the item compares and hashes in lists and dictionaries.
    /// </summary>
    private bool _stale;

    private readonly Func<CancellationToken, Task> _taskFunc;

    /// <summary>
    /// Initializes a new instance of the <see cref="ScheduledItem"/> class.
    /// </summary>
    /// <param name="rule">The scheduling rule for this item.</param>
    /// <param name="scheduleTime">The time at which the item was scheduled.</param>
    /// <param name="taskFunc">The scheduled task function.</param>
    public ScheduledItem(ScheduleRule rule, DateTimeOffset scheduleTime, Func<CancellationToken, Task> taskFunc)
    {
        // Both the rule and the work are required; the schedule time is a value type and is never
        // null.
        Check.NotNull(rule, "rule");
        Check.NotNull(taskFunc, "taskFunc");
        _rule = rule;
        _scheduleTime = scheduleTime;
        _taskFunc = taskFunc;
    }

    /// <summary>
    /// Gets the rule for this item.
    /// </summary>
    public ScheduleRule Rule => _rule;

    /// <summary>
    /// Gets the time at which this item was first scheduled.
    /// </summary>
    public DateTimeOffset ScheduleTime => _scheduleTime;

    /// <summary>
    /// Gets or sets a value indicating whether this instance is stale.
    /// </summary>
    public bool Stale { get => _stale; set => _stale = value; }

    /// <summary>
    /// Gets the function to call when this item is due.
    /// </summary>
    public Func<CancellationToken, Task> TaskFunc => _taskFunc;
}
