/*
 * Turns an event name and property bag into a serialized EventRecord. Create stamps the current
 * UTC time and asks GetPayload for the properties. It then wraps them with the feature and event
 * name in one dictionary and passes that to the injected serializer. By default GetPayload copies
 * the bag and adds the device name from the injected provider; subclasses must supply Feature and
 * may override GetPayload.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Foundation.Annotations;
using Foundation.Tracking.Abstraction;
namespace Foundation.Tracking.AuraPlatform.Abstraction;
public abstract class PlatformEventRecordFactoryBase : IPlatformEventRecordFactory
{
    private readonly IEventDataSerializer _eventDataSerializer;
    private readonly IPlatformEventDeviceNameProvider _deviceNameProvider;
    protected PlatformEventRecordFactoryBase(IEventDataSerializer eventDataSerializer, IPlatformEventDeviceNameProvider deviceNameProvider)
    {
        Check.NotNull(eventDataSerializer, nameof(eventDataSerializer));
        Check.NotNull(deviceNameProvider, nameof(deviceNameProvider));
        _eventDataSerializer = eventDataSerializer;
        _deviceNameProvider = deviceNameProvider;
    }
    public EventRecord Create(string eventName, IReadOnlyDictionary<string, object> propertyBag)
    {
        Check.NotNull(eventName, nameof(eventName));
        Check.NotNull(propertyBag, nameof(propertyBag));
        // The timestamp is taken before the payload is built and serialized, so it marks when
        // creation began rather than when the message was ready.
        var createDateTime = DateTimeOffset.UtcNow;
        var properties = GetPayload(eventName, propertyBag);
        var values = new Dictionary<string, object>
        {
            // General fields
            { "feature", Feature },
            { "eventname", eventName },
            // Payload
            { "properties", properties }
        };
        var message = _eventDataSerializer.Serialize(values);
        return new EventRecord(message, createDateTime);
    }
    public abstract string Feature { get; }
    protected virtual IReadOnlyDictionary<string, object> GetPayload(string eventName, IReadOnlyDictionary<string, object> propertyBag)
    {
        // The copy leaves the caller's read-only bag untouched. Because Add is used, a bag that
        // already holds a "devicename" key makes this throw an ArgumentException.
        var properties = propertyBag
            .ToDictionary(x => x.Key, x => x.Value);
        // Add device name
        properties.Add("devicename", _deviceNameProvider.DeviceName);
        return properties;
    }
}
