using Foundation.Annotations;
using NLog;

namespace Foundation.Common.Diagnostics
{
    public static class NLogExtensions
    {
        /// <summary>
        /// A null logger fails in Check.NotNull, which names the parameter.
        /// </summary>
        public static bool IsTraceEnabled(this ILogger logger) => Check.NotNull(logger, nameof(logger)).IsTraceEnabled;
    }
}
