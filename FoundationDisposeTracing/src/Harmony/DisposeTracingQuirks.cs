using Foundation.Annotations;
using Foundation.Common.Debugging;

namespace Foundation.DisposeTracing.Harmony
{
    public static class DisposeTracingQuirks
    {
        /// <summary>
        /// Whether the TraceDispose quirk is set to true.
        /// </summary>
        public static bool IsTraceDispose(this QuirkContainer quirks) =>
            Check.NotNull(quirks, nameof(quirks)).Get<bool>("TraceDispose").Value;
    }
}
