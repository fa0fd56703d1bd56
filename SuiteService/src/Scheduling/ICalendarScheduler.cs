using System;
using System.Threading;
using System.Threading.Tasks;
using Suite.Common.Scheduling;

namespace Suite.Service.Scheduling
{
    /// <summary>
    ///     Facility to run periodic tasks according to a schedule rule.
    /// </summary>
    public interface ICalendarScheduler
    {
        /// <summary>
        ///     Schedules task for execution.
        /// </summary>
        /// <param name="rule">A rule that specifies how often the task should be repeated.</param>
        /// <param name="taskFunc">A task to execute.</param>
        /// <returns>Scheduling operation which can be used to cancel the scheduled operation.</returns>
        IScheduledOperation Schedule(ScheduleRule rule, Func<CancellationToken, Task> taskFunc);
    }

    /// <summary>
    ///     Represents a scheduled operation that can be cancelled or checked for the outdated value.
    /// </summary>
    public interface IScheduledOperation
    {
        /// <summary>
        ///     An observable sequence that is used to check the current operation's staleness.
        /// </summary>
        IObservable<IScheduledOperation> StaleObservable { get; }

        /// <summary>
        ///     Gets the ScheduleRule instance.
        /// </summary>
        ScheduleRule Rule { get; }

        /// <summary>
        ///     Gets the value indicating if the current operation is stale or not.
        /// </summary>
        bool Stale { get; }

        /// <summary>
        ///     Cancels the operation.
        /// </summary>
        void Cancel();
    }
}
