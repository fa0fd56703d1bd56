using System;
using Foundation.Annotations;
using Microsoft.Extensions.Logging;

namespace Foundation.Common.Threading
{
    /// <summary>
    /// Where a queue made by <see cref="TaskQueueFactory.CreateWithLogging(string)"/> writes the start,
    /// end and failure of its operations: an NLog logger named after the queue, or the given logger.
    /// </summary>
    internal sealed class TaskQueueLog
    {
        private readonly Action<string> _trace;
        private readonly Action<Exception, string> _warn;

        private TaskQueueLog(string name, Action<string> trace, Action<Exception, string> warn)
        {
            Name = name;
            _trace = trace;
            _warn = warn;
        }

        public string Name { get; }

        public static TaskQueueLog ForName(string name)
        {
            Check.NotEmpty(name, nameof(name));

            // The NLog logger is named with the TaskQueue. prefix, so every queue's messages can
            // be filtered together.
            var logger = NLog.LogManager.GetLogger("TaskQueue." + name);
            // Starts, ends and cancellations are traced; failures go out as warnings with the
            // exception.
            return new TaskQueueLog(name, message => logger.Trace(message), (exception, message) => logger.Warn(exception, message));
        }

        public static TaskQueueLog ForLogger(ILogger logger)
        {
            Check.NotNull(logger, nameof(logger));

            return new TaskQueueLog(
                logger.GetType().Name,
                message => logger.LogTrace(message),
                (exception, message) => logger.LogWarning(exception, message));
        }

        /// <summary>
        /// A null operation name is written as "task"; for a queue named Io this gives "Io: task
        /// started.".
        /// </summary>
        public void Started(string? operationName) => _trace($"{Name}: {operationName ?? "task"} started.");

        public void Completed(string? operationName) => _trace($"{Name}: {operationName ?? "task"} completed.");

        public void Cancelled(string? operationName) => _trace($"{Name}: {operationName ?? "task"} cancelled.");

        public void Failed(string? operationName, Exception exception) => _warn(exception, $"{Name}: {operationName ?? "task"} failed.");
    }
}
