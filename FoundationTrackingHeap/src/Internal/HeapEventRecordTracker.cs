/*
 * Connects the Heap backend and the record storage to the shared base tracker and sets its batch
 * size to 10.
 */
using Foundation.Tracking.Abstraction;
using Foundation.Tracking.Heap.Abstraction;
using Microsoft.Extensions.Logging;

namespace Foundation.Tracking.Heap.Internal
{
	internal class HeapEventRecordTracker : EventRecordTrackerBase, IHeapEventRecordTracker
	{
		public HeapEventRecordTracker(
			ILogger<HeapEventRecordTracker> logger,
			IHeapBackendApi backendApi,
			IHeapEventRecordStorage recordsStorage)
			: base(logger, backendApi, recordsStorage)
		{
		}

		protected override int BatchSize => 10;
	}
}
