/*
 * Fluent helpers that wrap a logger: one adds a condition, one adds a context prefix, and Compose
 * joins loggers into a CompositeLogger. These helpers are the only way code outside this assembly
 * can reach the internal decorator types. All wrappers nest, so they can be layered in any order.
 */
using System;
using System.Collections.Generic;
using Foundation.Annotations;

namespace Foundation.Installer.Common.Logging
{
    public static class LoggerExtensions
    {
        public static ILogger WithCondition(this ILogger decoratee, ICondition condition)
        {
            Check.NotNull(decoratee, nameof(decoratee));

            Check.NotNull(condition, nameof(condition));

            return new ConditionalLoggerDecorator(decoratee, condition);
        }

        /// <summary>
        /// Creates a new condition instance on each call, so two loggers built this way do not
        /// share a condition object.
        /// </summary>
        public static ILogger WithCondition<T>(this ILogger decoratee) where T : ICondition, new()
        {
            Check.NotNull(decoratee, nameof(decoratee));

            return decoratee.WithCondition(new T());
        }

        public static ILogger? Compose(this ILogger? logger, ILogger compositee)
        {
            Check.NotNull(logger, nameof(logger));

            Check.NotNull(compositee, nameof(compositee));

            // A logger that is already composite gets the new logger added in place, and that same
            // instance is returned; otherwise both are wrapped in a new composite and the original
            // is left unchanged.
            return logger is CompositeLogger composite ? composite.Compose(compositee) : new CompositeLogger(logger, compositee);
        }

        public static ILogger? Compose(this ILogger? logger, IEnumerable<ILogger> loggers)
        {
            Check.NotNull(logger, nameof(logger));

            Check.NotNull(loggers, nameof(loggers));

            // The Check makes logger non-null despite its nullable type, so the result is never
            // null.
            return logger is CompositeLogger composite ? composite.Compose(loggers) : new CompositeLogger(logger).Compose(loggers);
        }

        public static ILogger? Compose(this ILogger? logger, params ILogger[] loggers)
        {
            Check.NotNull(logger, nameof(logger));

            Check.NotNull(loggers, nameof(loggers));

            return logger is CompositeLogger composite ? composite.Compose(loggers) : new CompositeLogger(logger).Compose(loggers);
        }

        public static ILogger ToCompositeLogger(this ILogger? logger)
        {
            Check.NotNull(logger, nameof(logger));

            // Returns the same instance when it is already composite, so calling this twice does
            // not nest composites.
            return (logger as CompositeLogger) ?? new CompositeLogger(logger);
        }

        public static ILogger WithContext<TContext>(this ILogger session)
        {
            // Prefixes nest from the outside in: logger.WithContext("A").WithContext("B").Log("m")
            // writes "A: B: m".
            return new ContextLogger<TContext>(session);
        }

        public static ILogger WithContext(this ILogger session, Type contextType)
        {
            Check.NotNull(contextType, nameof(contextType));

            // Uses Type.Name, so the namespace is left out of the prefix.
            return new ContextLogger(contextType.Name, session);
        }

        public static ILogger WithContext(this ILogger session, string contextName)
        {
            // Only the name is checked here; the ContextLogger constructor rejects a null session.
            Check.NotEmpty(contextName, nameof(contextName));

            return new ContextLogger(contextName, session);
        }
    }
}
