using System.Collections.Generic;
using System.Linq;
using Foundation.Annotations;
using Foundation.Tracking.Abstraction;
using Foundation.Tracking.Distribution.Events;
using Foundation.Tracking.Gpr.Abstraction;
using Microsoft.Extensions.Logging;

namespace Foundation.Tracking.Gpr.Internal
{
    /// <summary>
    /// Queues one record per event meant for GPR (an empty target means every backend). It is on:
    /// it carries the programs' error reports, and the cleanup composes it for them alone.
    /// </summary>
    internal sealed class GprEventTracker : EventTrackerBase
    {
        private readonly ILogger _logger;
        private readonly IGprEventRecordFactory _eventRecordFactory;
        private readonly IGprEventRecordTracker _eventRecordTracker;

        public GprEventTracker(
            ILogger<GprEventTracker> logger,
            IGprEventRecordFactory eventRecordFactory,
            IEventBuilder globalPropertiesEventBuilder,
            IGprEventRecordTracker eventRecordTracker)
            : base(globalPropertiesEventBuilder, eventRecordTracker)
        {
            _logger = Check.NotNull(logger, nameof(logger));
            _eventRecordFactory = Check.NotNull(eventRecordFactory, nameof(eventRecordFactory));
            _eventRecordTracker = Check.NotNull(eventRecordTracker, nameof(eventRecordTracker));
        }

        /// <summary>
        /// Starts true. When it is false, Track drops every event right after the null check.
        /// </summary>
        protected override bool IsEnabled { get; init; } = true;

        public override void Track(EventMetadata eventMetadata, IReadOnlyDictionary<string, object> payload)
        {
            Check.NotNull(eventMetadata, nameof(eventMetadata));

            if (!IsEnabled)
            {
                return;
            }

            // An empty target list accepts the event. A non-empty list must name GprDefs.Target,
            // or the event is only logged at debug level and dropped.
            if (eventMetadata.Target.Values.Count > 0 && !eventMetadata.Target.Values.Contains(GprDefs.Target))
            {
                _logger.LogDebug("[{0}] {1} event will not track due to target missmatch", GprDefs.Target, eventMetadata.EventName);
                return;
            }

            // The result of the base class's UpdateProperties, not the raw payload, goes into the
            // record.
            var properties = UpdateProperties(eventMetadata.EventName, payload);
            _eventRecordTracker.Track(_eventRecordFactory.Create(eventMetadata.EventName, properties));
        }
    }
}
