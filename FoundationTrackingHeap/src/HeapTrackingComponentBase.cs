using Foundation.Annotations;
using Foundation.Composition;
using Foundation.Tracking.Heap.Abstraction;
using Foundation.Tracking.Heap.Internal;

namespace Foundation.Tracking.Heap
{
    /// <summary>
    /// Registers the Heap event tracker, its record factory, logging record tracker and backend
    /// API. A derived component registers the storage (<see cref="IHeapEventRecordStorage"/>) and
    /// the user id; the application id comes from the host.
    /// </summary>
    public abstract class HeapTrackingComponentBase : ICompositionComponent
    {
        public virtual void Register(ICompositionRegistrar registrar)
        {
            Check.NotNull(registrar, nameof(registrar));

            registrar.RegisterSingleton<IHeapBackendApi, HeapBackendApi>();
            registrar.RegisterSingleton<IHeapEventRecordFactory, HeapEventRecordFactory>();
            registrar.RegisterSingleton<IHeapEventRecordTracker, HeapEventRecordTracker>();
            registrar.RegisterSingletonDecorator<IHeapEventRecordTracker, HeapLoggingEventRecordTracker>();
            registrar.AppendToSingletonCollection<IFlushableEventTracker, HeapEventTracker>();
        }
    }
}
