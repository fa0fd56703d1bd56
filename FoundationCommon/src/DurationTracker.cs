using System;
using System.Globalization;
using Foundation.Annotations;
using NLog;

namespace Foundation.Common
{
    /// <summary>
    /// Measures how long a block of code runs and writes it to the debug log of a type:
    /// <c>using (DurationTracker.DebugDuration(GetType())) { ... }</c>.
    /// </summary>
    public static class DurationTracker
    {
        /// <summary>
        /// Starts measuring; disposing the result writes the elapsed time to the debug log of <paramref name="type"/>.
        /// </summary>
        public static IDisposable DebugDuration([NotNull] Type type)
        {
            return DebugDuration(type, TimeSpan.Zero, "Operation", null);
        }

        /// <summary>
        /// Starts measuring; disposing the result writes <paramref name="message"/>, <paramref name="argument"/>
        /// and the elapsed time to the debug log of <paramref name="type"/>.
        /// </summary>
        public static IDisposable DebugDuration([NotNull] Type type, [NotNull] string message, [CanBeNull] object? argument)
        {
            return DebugDuration(type, TimeSpan.Zero, message, argument);
        }

        /// <summary>
        /// Starts measuring; disposing the result writes <paramref name="message"/> and the elapsed
        /// time to the debug log of <typeparamref name="T"/> when at least <paramref name="threshold"/> has elapsed.
        /// </summary>
        public static IDisposable DebugDuration<T>(TimeSpan threshold, [NotNull] string message)
        {
            return DebugDuration(typeof(T), threshold, message, null);
        }

        /// <summary>
        /// Starts measuring; disposing the result writes <paramref name="message"/>, <paramref name="argument"/>
        /// and the elapsed time to the debug log of <paramref name="type"/> when at least
        /// <paramref name="threshold"/> has elapsed.
        /// </summary>
        public static IDisposable DebugDuration([NotNull] Type type, TimeSpan threshold, [NotNull] string message, [CanBeNull] object? argument)
        {
            Check.NotNull(type, nameof(type));
            Check.NotNull(message, nameof(message));

            var logger = LogManager.GetLogger(type.FullName ?? type.Name);
            if (!logger.IsDebugEnabled)
                return Disposable.Create(() => { });

            var stopwatch = ValueStopwatch.StartNew();
            return Disposable.Create(() =>
            {
                var elapsed = stopwatch.Elapsed;
                if (elapsed < threshold)
                    return;

                if (argument == null)
                    logger.Debug(CultureInfo.InvariantCulture, "{0} took {1} ms", message, elapsed.TotalMilliseconds);
                else
                    logger.Debug(CultureInfo.InvariantCulture, "{0} ({1}) took {2} ms", message, argument, elapsed.TotalMilliseconds);
            });
        }
    }
}
