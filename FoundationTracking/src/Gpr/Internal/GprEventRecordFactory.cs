using System;
using System.Collections.Generic;
using Foundation.Annotations;
using Foundation.Tracking.Gpr.Abstraction;

namespace Foundation.Tracking.Gpr.Internal
{
    /// <summary>
    /// Serializes an event as its name and its properties.
    /// </summary>
    internal sealed class GprEventRecordFactory : IGprEventRecordFactory
    {
        private readonly IEventDataSerializer _eventDataSerializer;

        public GprEventRecordFactory(IEventDataSerializer eventDataSerializer)
        {
            _eventDataSerializer = Check.NotNull(eventDataSerializer, nameof(eventDataSerializer));
        }

        public EventRecord Create(string eventName, IReadOnlyDictionary<string, object> propertyBag)
        {
            Check.NotNull(eventName, nameof(eventName));
            Check.NotNull(propertyBag, nameof(propertyBag));

            // Taken in UTC before serializing.
            var createdAt = DateTimeOffset.UtcNow;
            // Serializes as {"eventname": ..., "properties": {...}}, with the property bag as a
            // nested object.
            var values = new Dictionary<string, object>
            {
                { "eventname", eventName },
                { "properties", propertyBag }
            };

            return new EventRecord(_eventDataSerializer.Serialize(values), createdAt);
        }
    }
}
