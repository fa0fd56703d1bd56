using Foundation.Tracking.Abstraction;
using Foundation.Tracking.Gpr.Abstraction;
using Microsoft.Extensions.Logging;

namespace Foundation.Tracking.Gpr.Internal
{
    /// <summary>
    /// Adds only the GPR batch size to the shared tracker logic.
    /// </summary>
    internal sealed class GprEventRecordTracker : EventRecordTrackerBase, IGprEventRecordTracker
    {
        public GprEventRecordTracker(ILogger<GprEventRecordTracker> logger, IGprBackendApi backendApi, IGprEventRecordStorage recordsStorage)
            : base(logger, backendApi, recordsStorage)
        {
        }

        /// <summary>
        /// Ten records per send. Without a flush, a shorter batch waits until the tenth record
        /// arrives.
        /// </summary>
        protected override int BatchSize => 10;
    }

    /// <summary>
    /// Logs each record before passing it to the wrapped tracker.
    /// </summary>
    internal sealed class GprLoggingEventRecordTracker : LoggingEventRecordTrackerBase, IGprEventRecordTracker
    {
        public GprLoggingEventRecordTracker(ILogger<GprLoggingEventRecordTracker> logger, IGprEventRecordTracker decoratee)
            : base(logger, decoratee)
        {
        }

        protected override string PlatformName => GprDefs.Target;
    }
}
