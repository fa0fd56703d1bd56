using Foundation.Tracking.Abstraction;

namespace Foundation.Tracking.Gpr.Abstraction
{
    /// <summary>
    /// Empty interfaces give GPR its own registrations of the shared abstractions.
    /// </summary>
    public interface IGprEventRecordStorage : IEventRecordStorage
    {
    }

    public interface IGprEventRecordTracker : IEventRecordTracker
    {
    }

    public interface IGprEventRecordFactory : IEventRecordFactory
    {
    }

    public interface IGprBackendApi : IBackendApi
    {
    }
}
