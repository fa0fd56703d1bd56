using Foundation.Tracking.Abstraction;

namespace Foundation.Tracking.Heap.Abstraction
{
    /// <summary>
    /// Marker interfaces that let the container tell Heap services from those of other backends.
    /// </summary>
    public interface IHeapEventRecordTracker : IEventRecordTracker
    {
    }

    public interface IHeapEventRecordFactory : IEventRecordFactory
    {
    }

    public interface IHeapBackendApi : IBackendApi
    {
    }

    public interface IHeapEventRecordStorage : IEventRecordStorage
    {
    }
}
