/*
 * Filters tracked events for Heap and passes the rest on as serialized records. Track drops an
 * event when tracking is off, when the event targets other platforms, or when its name is
 * blacklisted. Otherwise the base class updates the properties, the factory builds the record, and
 * the record tracker receives it.
 */
using Foundation.Annotations;
using Foundation.Tracking.Abstraction;
using Foundation.Tracking.Distribution.Events;
using Foundation.Tracking.Heap.Abstraction;
using Microsoft.Extensions.Logging;
using System.Collections.Generic;
using System.Linq;

namespace Foundation.Tracking.Heap.Internal
{
	internal sealed class HeapEventTracker : EventTrackerBase
	{
		private readonly ILogger m_Logger;
		private readonly IHeapEventRecordFactory m_HeapEventRecordFactory;
		private readonly IHeapEventRecordTracker m_HeapEventRecordTracker;

		public HeapEventTracker(
			ILogger<HeapEventTracker> logger,
			IHeapEventRecordFactory eventRecordFactory,
			IEventBuilder globalPropertiesEventBuilder,
			IHeapEventRecordTracker eventRecordTracker)
			: base(globalPropertiesEventBuilder, eventRecordTracker)
		{
			Check.NotNull(logger, nameof(logger));
			Check.NotNull(eventRecordFactory, nameof(eventRecordFactory));
			Check.NotNull(eventRecordTracker, nameof(eventRecordTracker));
			m_Logger = logger;
			m_HeapEventRecordFactory = eventRecordFactory;
			m_HeapEventRecordTracker = eventRecordTracker;
		}

		public override void Track(EventMetadata eventMetadata, IReadOnlyDictionary<string, object?> propertyBag)
		{
			if (!IsEnabled)
			{
				return;
			}

			// An empty target list means every platform. Otherwise the current device name must be
			// in the list.
			if (eventMetadata.Target.Values.Count > 0 && !eventMetadata.Target.Values.Contains(Const.DeviceName))
			{
				m_Logger.LogDebug("Event tracking is disabled for {platformName} platform: {eventName}.",
					Const.DeviceName, eventMetadata.EventName);

				return;
			}

			if (HeapConfiguration.BlackListedEvents.Contains(eventMetadata.EventName))
			{
				m_Logger.LogDebug("Event tracking is blacklisted for {platformName} platform: {eventName}.",
					Const.DeviceName, eventMetadata.EventName);

				return;
			}

			// Properties are updated before the factory runs, so the blacklist and unwrap rules
			// see the updated bag.
			IReadOnlyDictionary<string, object?> properties = UpdateProperties(eventMetadata.EventName, propertyBag);
			EventRecord eventRecord = m_HeapEventRecordFactory.Create(eventMetadata.EventName, properties);
			m_HeapEventRecordTracker.Track(eventRecord);
		}

		/// <summary>
		/// This is set only through an object initializer. Left unset, it stays false and Track
		/// returns at once.
		/// </summary>
		protected override bool IsEnabled { get; init; }
	}
}
