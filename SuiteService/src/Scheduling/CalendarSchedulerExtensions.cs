/*
 * Adapts synchronous callbacks to the scheduler's task-returning Schedule overload by wrapping
 * each action in a delegate that runs it inline and returns an already completed task.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Foundation.Annotations;
using Suite.Common.Scheduling;

namespace Suite.Service.Scheduling;

public static class CalendarSchedulerExtensions
{
    public static IScheduledOperation Schedule(this ICalendarScheduler scheduler, ScheduleRule rule, Action<CancellationToken> action)
    {
        Check.NotNull(scheduler, nameof(scheduler));
        Check.NotNull(action, nameof(action));

        // The scheduler's token is passed straight to the action, so the action must check it
        // itself; an exception thrown by the action escapes the wrapper directly instead of being
        // carried by a faulted task.
        return scheduler.Schedule(rule, cancellationToken =>
                                        {
                                            action(cancellationToken);
                                            return Task.CompletedTask;
                                        });
    }

    public static IScheduledOperation Schedule(this ICalendarScheduler scheduler, ScheduleRule rule, Action action)
    {
        Check.NotNull(scheduler, nameof(scheduler));
        Check.NotNull(action, nameof(action));

        // The token is accepted but dropped here, so an action given through this overload has no
        // way to see cancellation.
        return scheduler.Schedule(rule, cancellationToken =>
                                        {
                                            action();
                                            return Task.CompletedTask;
                                        });
    }
}
