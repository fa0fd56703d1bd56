/*
 * Prefixes every message with a context name and a colon, then passes it to the wrapped logger.
 */
using Foundation.Annotations;

namespace Foundation.Installer.Common.Logging
{
    internal class ContextLogger : ILogger
    {
        private readonly string _contextName;
        private readonly ILogger _logger;

        public ContextLogger(string contextName, ILogger logger)
        {
            _contextName = Check.NotNull(contextName, nameof(contextName));

            _logger = Check.NotNull(logger, nameof(logger));
        }

        public void Log(string message)
        {
            // For example, context "Setup" and message "done" produce "Setup: done".
            _logger.Log($"{_contextName}: {message}");
        }

        public void Log(string format, params object?[] args)
        {
            // The prefix goes into the format string itself, so the wrapped logger formats it
            // together with the message template.
            _logger.Log($"{_contextName}: {format}", args);
        }
    }
}
