using System;
using Microsoft.Extensions.Logging;

namespace Foundation.Logging
{
    /// <summary>
    /// NLog-style shorthands for <see cref="ILogger"/>: Trace, Debug, Info, Warn, Error and Fatal
    /// write a message template with its arguments at the matching level.
    /// </summary>
    public static class LoggingExtensions
    {
        /// <summary>
        /// Each level maps onto LogLevel one to one; Info is Information, Warn is Warning and Fatal
        /// is Critical.
        /// </summary>
        public static void Trace(this ILogger logger, string message, params object?[] args) => logger.Log(LogLevel.Trace, message, args);

        /// <summary>
        /// Pass the exception first. Placed after the message, it becomes a template argument, not
        /// the logged exception.
        /// </summary>
        public static void Trace(this ILogger logger, Exception? exception, string message, params object?[] args) => logger.Log(LogLevel.Trace, exception, message, args);

        public static void Debug(this ILogger logger, string message, params object?[] args) => logger.Log(LogLevel.Debug, message, args);

        public static void Debug(this ILogger logger, Exception? exception, string message, params object?[] args) => logger.Log(LogLevel.Debug, exception, message, args);

        public static void Info(this ILogger logger, string message, params object?[] args) => logger.Log(LogLevel.Information, message, args);

        public static void Info(this ILogger logger, Exception? exception, string message, params object?[] args) => logger.Log(LogLevel.Information, exception, message, args);

        public static void Warn(this ILogger logger, string message, params object?[] args) => logger.Log(LogLevel.Warning, message, args);

        public static void Warn(this ILogger logger, Exception? exception, string message, params object?[] args) => logger.Log(LogLevel.Warning, exception, message, args);

        public static void Error(this ILogger logger, string message, params object?[] args) => logger.Log(LogLevel.Error, message, args);

        public static void Error(this ILogger logger, Exception? exception, string message, params object?[] args) => logger.Log(LogLevel.Error, exception, message, args);

        /// <summary>
        /// Microsoft.Extensions.Logging has no Fatal level, so Fatal writes at Critical.
        /// </summary>
        public static void Fatal(this ILogger logger, string message, params object?[] args) => logger.Log(LogLevel.Critical, message, args);

        public static void Fatal(this ILogger logger, Exception? exception, string message, params object?[] args) => logger.Log(LogLevel.Critical, exception, message, args);
    }
}
