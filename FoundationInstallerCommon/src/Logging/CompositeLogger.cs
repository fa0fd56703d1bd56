/*
 * Fans each log call out to a set of loggers; the Compose methods add loggers and return the same
 * composite, so calls can be chained.
 */
using System.Collections.Generic;
using Foundation.Annotations;

namespace Foundation.Installer.Common.Logging
{
    internal sealed class CompositeLogger : ILogger
    {
        /// <summary>
        /// Because this is a HashSet, adding the same logger instance twice has no effect and it
        /// still gets each message once; the order in which loggers receive a message is not
        /// defined.
        /// </summary>
        private readonly HashSet<ILogger> _loggers;

        public CompositeLogger()
        {
            _loggers = new HashSet<ILogger>();
        }

        public CompositeLogger(ILogger compositee) : this()
        {
            Compose(compositee);
        }

        public CompositeLogger(IEnumerable<ILogger> trackers) : this()
        {
            Compose(trackers);
        }

        public CompositeLogger(params ILogger[] trackers) : this()
        {
            Compose(trackers);
        }

        /// <summary>
        /// Always returns this, so the nullable return type never yields null here.
        /// </summary>
        public ILogger? Compose(ILogger compositee)
        {
            Check.NotNull(compositee, nameof(compositee));

            _loggers.Add(compositee);

            return this;
        }

        public ILogger? Compose(IEnumerable<ILogger> trackers)
        {
            Check.NotNull(trackers, nameof(trackers));

            // Only the collection is null-checked, not its items.
            foreach (var instrumentationSession in trackers)
            {
                _loggers.Add(instrumentationSession);
            }

            return this;
        }

        public ILogger? Compose(params ILogger[] trackers)
        {
            Check.NotNull(trackers, nameof(trackers));

            foreach (var instrumentationSession in trackers)
            {
                _loggers.Add(instrumentationSession);
            }

            return this;
        }

        /// <summary>
        /// Loggers are called one after another on the caller's thread, so an exception thrown by
        /// one stops delivery to the ones after it.
        /// </summary>
        public void Log(string message)
        {
            foreach (var logger in _loggers)
            {
                logger.Log(message);
            }
        }

        public void Log(string format, params object?[] args)
        {
            foreach (var logger in _loggers)
            {
                logger.Log(format, args);
            }
        }
    }
}
