/*
 * Ties the event tracker plugin to the antivirus feature key and passes the injected record
 * factory to its base.
 */
using Foundation.Tracking.AuraPlatform.Abstraction;

namespace Suite.Service.Av.AuraPlatform.Events
{
    internal sealed class AvPlatformEventTrackerPlugin : PlatformEventTrackerPluginBase
    {
        public AvPlatformEventTrackerPlugin(IPlatformEventRecordFactory eventRecordFactory) : base(eventRecordFactory)
        {
        }

        public override string Feature => SuitePlatformFeatures.Antivirus.Feature;
    }
}
