using Foundation.Tracking.Abstraction;

namespace Foundation.Tracking.AuraPlatform.Abstraction
{
    /// <summary>
    /// Marker interfaces that keep this backend's services apart in the container.
    /// </summary>
    public interface IPlatformEventRecordTracker : IEventRecordTracker
    {
    }

    public interface IPlatformEventBackendApi : IBackendApi
    {
    }

    public interface IPlatformEventRecordStorage : IEventRecordStorage
    {
    }
}
