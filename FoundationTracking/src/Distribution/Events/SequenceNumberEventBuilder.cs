/*
 * Stamps each event's properties with a running sequence number under a configured property name.
 * The configured initial event name resets the counter to its start value and receives that value
 * itself. Every other event increments the shared counter atomically before merging.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Foundation.Common.Data;

using static Foundation.Annotations.Check;

namespace Foundation.Tracking.Distribution.Events
{
    public class SequenceNumberEventBuilder : IEventBuilder
    {
        #region Fields

        private readonly string _initialEventName;
        private readonly string _sequenceNumberPropertyName;
        private readonly long _startSequenceNumber;
        private long _sequenceNumber;

        #endregion


        #region Constructors

        public SequenceNumberEventBuilder(string initialEventName, string sequenceNumberPropertyName)
            : this(initialEventName, sequenceNumberPropertyName, 0)
        {
        }

        public SequenceNumberEventBuilder(string initialEventName, string sequenceNumberPropertyName, long startSequenceNumber)
        {
            _initialEventName = NotEmpty(initialEventName, nameof(initialEventName));
            _sequenceNumberPropertyName = NotEmpty(sequenceNumberPropertyName, nameof(sequenceNumberPropertyName));
            _startSequenceNumber = startSequenceNumber;
            _sequenceNumber = _startSequenceNumber;
        }

        #endregion


        #region Implementation of IEventBuilder

        public IReadOnlyDictionary<string, object> UpdateProperties(string eventName, IReadOnlyDictionary<string, object> propertiesBag)
        {
            NotEmpty(eventName, nameof(eventName));
            NotNull(propertiesBag, nameof(propertiesBag));

            // Start value used only when the event is the initial one; every other event
            // overwrites it with the incremented counter.
            var sequenceNumber = _startSequenceNumber;

            // Ordinal comparison, so names that differ only in case are not treated as the initial
            // event.
            if (string.Equals(_initialEventName, eventName, StringComparison.Ordinal))
            {
                // With start 0, the sequence "open", "click", "click", "open", "click" gets
                // numbers 0, 1, 2, 0, 1. An event sent before any initial event gets start + 1.
                Interlocked.Exchange(ref _sequenceNumber, _startSequenceNumber);
            }
            else
            {
                sequenceNumber = Interlocked.Increment(ref _sequenceNumber);
            }

            // A single-entry dictionary that carries the number under the configured property name
            // into Merge.
            var metaInformation = new Dictionary<string, object> { { _sequenceNumberPropertyName, sequenceNumber } };

            return propertiesBag.Merge(metaInformation);
        }

        #endregion
    }
}
