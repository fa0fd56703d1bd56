/*
 * Record tracker for this backend. All behaviour comes from EventRecordTrackerBase with the
 * injected logger, backend API and storage; only the batch size is overridden.
 */
using Foundation.Annotations;
using Foundation.Tracking.AuraPlatform.Abstraction;
using Foundation.Tracking.Abstraction;
using Microsoft.Extensions.Logging;
namespace Foundation.Tracking.AuraPlatform.Internal;
internal class PlatformEventRecordTracker : EventRecordTrackerBase, IPlatformEventRecordTracker
{
    public PlatformEventRecordTracker(ILogger<PlatformEventRecordTracker> logger, IPlatformEventBackendApi backendApi, IPlatformEventRecordStorage recordsStorage)
        : base(logger, backendApi, recordsStorage)
    {
    }
    protected override int BatchSize => 1;
}
