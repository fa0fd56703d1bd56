using System.Diagnostics;
using System.Globalization;
using System.Runtime.CompilerServices;
using Foundation.Annotations;
using NLog;

namespace Foundation.Common.Diagnostics
{
    public static class TraceExtensions
    {
        /// <summary>
        /// Writes a Trace line to the logger named after the object's type: the calling method and the
        /// given arguments, e.g. <c>DisableForAsync(00:30:00)</c>.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Trace([NotNull] this object source, params object?[] args)
        {
            Check.NotNull(source, nameof(source));

            var logger = LogManager.GetLogger(source.GetType().FullName);
            if (!logger.IsTraceEnabled)
            {
                return;
            }

            var method = new StackFrame(1, false).GetMethod();
            logger.Trace(
                CultureInfo.InvariantCulture,
                "{0}({1})",
                method?.Name,
                string.Join(", ", args));
        }
    }
}
