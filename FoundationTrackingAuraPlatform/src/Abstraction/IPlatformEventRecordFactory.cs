using Foundation.Tracking.Abstraction;

namespace Foundation.Tracking.AuraPlatform.Abstraction
{
    /// <summary>
    /// Builds the platform event records of one feature.
    /// </summary>
    public interface IPlatformEventRecordFactory : IEventRecordFactory
    {
    }

    /// <summary>
    /// Builds the platform event records that belong to no feature.
    /// </summary>
    public interface IPlatformEventRecordGeneralFactory : IPlatformEventRecordFactory
    {
    }
}
