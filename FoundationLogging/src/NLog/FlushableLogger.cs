using System;
using Foundation.Annotations;
using Microsoft.Extensions.Logging;

namespace Foundation.Logging.NLog
{
    /// <summary>
    /// An <see cref="ILogger{TCategoryName}"/> whose Flush flushes NLog's targets.
    /// </summary>
    internal sealed class FlushableLogger<TCategoryName> : IFlushableLogger<TCategoryName>
    {
        private readonly ILogger _logger;

        public FlushableLogger(ILoggerFactory loggerFactory)
        {
            // The category comes from TCategoryName, as with the registered ILogger<T>.
            _logger = new Logger<TCategoryName>(Check.NotNull(loggerFactory, nameof(loggerFactory)));
        }

        /// <summary>
        /// Flushes every NLog target in the process, not only this category's targets.
        /// </summary>
        public void Flush() => global::NLog.LogManager.Flush();

        public IDisposable BeginScope<TState>(TState state) => _logger.BeginScope(state);

        public bool IsEnabled(LogLevel logLevel) => _logger.IsEnabled(logLevel);

        public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception? exception, Func<TState, Exception?, string> formatter) =>
            _logger.Log(logLevel, eventId, state, exception, formatter);
    }
}
