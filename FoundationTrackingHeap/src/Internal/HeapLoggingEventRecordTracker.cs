/*
 * Wraps another Heap record tracker with the shared logging behaviour. It reports the current
 * device name as the platform, read once when the decorator is built.
 */
using Foundation.Tracking.Abstraction;
using Foundation.Tracking.Heap.Abstraction;
using Microsoft.Extensions.Logging;

namespace Foundation.Tracking.Heap.Internal
{
	internal class HeapLoggingEventRecordTracker : LoggingEventRecordTrackerBase, IHeapEventRecordTracker
	{
		private readonly string m_PlatformName;

		public HeapLoggingEventRecordTracker(ILogger<HeapLoggingEventRecordTracker> logger, IHeapEventRecordTracker decoratee)
			: base(logger, decoratee)
		{
			m_PlatformName = Const.DeviceName;
		}

		protected override string PlatformName => m_PlatformName;
	}
}
