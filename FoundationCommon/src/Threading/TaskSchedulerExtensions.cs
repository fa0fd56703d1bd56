using System;
using System.Reflection;
using System.Threading.Tasks;
using Foundation.Annotations;

namespace Foundation.Common.Threading
{
    /// <summary>
    /// Reaches the task schedulers' debugger views, which the framework keeps internal: the live
    /// schedulers and the tasks each one holds. Where the runtime lacks them the lists are empty.
    /// </summary>
    public static class TaskSchedulerExtensions
    {
        private const BindingFlags Internal = BindingFlags.NonPublic | BindingFlags.Public;

        public static TaskScheduler[] GetTaskSchedulersForDebugger()
        {
            var method = typeof(TaskScheduler).GetMethod(nameof(GetTaskSchedulersForDebugger), Internal | BindingFlags.Static, null, Type.EmptyTypes, null);
            return method?.Invoke(null, null) as TaskScheduler[] ?? Array.Empty<TaskScheduler>();
        }

        public static Task[] GetScheduledTasksForDebugger(this TaskScheduler scheduler)
        {
            Check.NotNull(scheduler, nameof(scheduler));

            var method = typeof(TaskScheduler).GetMethod(nameof(GetScheduledTasksForDebugger), Internal | BindingFlags.Instance, null, Type.EmptyTypes, null);
            return method?.Invoke(scheduler, null) as Task[] ?? Array.Empty<Task>();
        }
    }
}
