/*
 * Binds the shared platform event record factory to the VPN feature. It passes the serializer and
 * device-name provider straight to the base class and reports SuitePlatformFeatures.Vpn as its
 * Feature.
 */
using Foundation.Tracking;
using Foundation.Tracking.AuraPlatform.Abstraction;

namespace Suite.Service.Vpn.AuraPlatform.Events
{
    internal sealed class VpnPlatformEventRecordFactory : PlatformEventRecordFactoryBase
    {
        public VpnPlatformEventRecordFactory(IEventDataSerializer eventDataSerializer, IPlatformEventDeviceNameProvider deviceNameProvider) : base(
            eventDataSerializer, deviceNameProvider)
        {
        }

        public override string Feature => SuitePlatformFeatures.Vpn.Feature;
    }
}
