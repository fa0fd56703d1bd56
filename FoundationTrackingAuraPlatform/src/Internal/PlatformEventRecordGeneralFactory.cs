using Foundation.Tracking.AuraPlatform.Abstraction;

namespace Foundation.Tracking.AuraPlatform.Internal
{
    /// <summary>
    /// Builds the records of the general plugin, which have no feature.
    /// </summary>
    internal sealed class PlatformEventRecordGeneralFactory : PlatformEventRecordFactoryBase, IPlatformEventRecordGeneralFactory
    {
        public PlatformEventRecordGeneralFactory(IEventDataSerializer eventDataSerializer, IPlatformEventDeviceNameProvider deviceNameProvider)
            : base(eventDataSerializer, deviceNameProvider)
        {
        }

        public override string Feature => string.Empty;
    }
}
