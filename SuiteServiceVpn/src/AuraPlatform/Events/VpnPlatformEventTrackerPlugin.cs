/*
 * Binds the shared platform event tracker plugin to the VPN feature. It hands the record factory
 * to the base class and reports the same SuitePlatformFeatures.Vpn value as its Feature.
 */
using Foundation.Tracking.AuraPlatform.Abstraction;

namespace Suite.Service.Vpn.AuraPlatform.Events
{
    internal sealed class VpnPlatformEventTrackerPlugin : PlatformEventTrackerPluginBase
    {
        public VpnPlatformEventTrackerPlugin(IPlatformEventRecordFactory eventRecordFactory) : base(eventRecordFactory)
        {
        }

        public override string Feature => SuitePlatformFeatures.Vpn.Feature;
    }
}
