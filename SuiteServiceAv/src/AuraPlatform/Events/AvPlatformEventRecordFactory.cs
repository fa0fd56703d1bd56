/*
 * Builds antivirus platform event records. GetPayload takes the payload the base factory builds
 * and nests it under one "avservice" key, so consumers find the event data one level down.
 */
using Foundation.Tracking;
using Foundation.Tracking.AuraPlatform.Abstraction;
using System.Collections.Generic;

namespace Suite.Service.Av.AuraPlatform.Events
{
    internal sealed class AvPlatformEventRecordFactory : PlatformEventRecordFactoryBase
    {
        public AvPlatformEventRecordFactory(IEventDataSerializer eventDataSerializer, IPlatformEventDeviceNameProvider deviceNameProvider) : base(eventDataSerializer, deviceNameProvider)
        {
        }

        public override string Feature => SuitePlatformFeatures.Antivirus.Feature;

        protected override IReadOnlyDictionary<string, object> GetPayload(string eventName, IReadOnlyDictionary<string, object> propertyBag)
        {
            var payload = base.GetPayload(eventName, propertyBag);
            // For example, a base payload {a: 1} becomes {avservice: {a: 1}}. The base dictionary
            // is stored as the value itself.
            return new Dictionary<string, object>
            {
                { "avservice", payload }
            };
        }
    }
}
