using Foundation.Annotations;
using Foundation.Composition;
using Foundation.Tracking.Gpr.Abstraction;
using Foundation.Tracking.Gpr.Internal;

namespace Foundation.Tracking.Gpr
{
    /// <summary>
    /// Registers the GPR event tracker, its record factory, logging record tracker and backend
    /// API. A derived component registers the storage (<see cref="IGprEventRecordStorage"/>) and
    /// the backend addresses (<see cref="IGprBackendUrls"/>).
    /// </summary>
    public abstract class GprTrackingComponentBase : ICompositionComponent
    {
        public virtual void Register(ICompositionRegistrar registrar)
        {
            Check.NotNull(registrar, nameof(registrar));

            registrar.RegisterSingleton<IGprBackendApi, GprBackendApi>();
            registrar.RegisterSingleton<IGprEventRecordFactory, GprEventRecordFactory>();
            registrar.RegisterSingleton<IGprEventRecordTracker, GprEventRecordTracker>();
            registrar.RegisterSingletonDecorator<IGprEventRecordTracker, GprLoggingEventRecordTracker>();
            registrar.AppendToSingletonCollection<IFlushableEventTracker, GprEventTracker>();
        }
    }
}
