using Foundation.Annotations;
using Foundation.Composition;
using Foundation.Tracking.Declarative;
using Foundation.Tracking.Distribution.Events;
using Foundation.Tracking.Web;

namespace Foundation.Tracking;

/// <summary>
///     Registrar for tracking dependencies.
/// </summary>
public sealed class TrackingComponent : ICompositionComponent
{
    /// <summary>
    ///     Registers the dependencies with the specified registrar.
    /// </summary>
    /// <param name="registrar">The registrar.</param>
    public void Register(ICompositionRegistrar registrar)
    {
        // MetaEventTracker depends on IEventTracker and IEventMetadataProvider, so those
        // registrations must stay resolvable from this container.
        Check.NotNull(registrar, nameof(registrar));

        // Tracking serialization

        registrar.RegisterSingleton<IEventMetadataProvider, HeuristicEventMetadata>();

        // Serialized event tracker
        registrar.RegisterSingleton<IMetaEventTracker, MetaEventTracker>();
        // One singleton answers both IEventTracker and IFlushableEventTracker, so flushing reaches
        // the same aggregator that tracks.
        registrar.RegisterSingleton<IEventTracker, IFlushableEventTracker, EventTrackerAggregator>();

        // One GlobalPropertiesEventBuilder instance serves both interfaces, so properties appended
        // through one are seen through the other.
        registrar.RegisterSingleton<IEventBuilder, IGlobalPropertyAppender, GlobalPropertiesEventBuilder>();

        // HTTP message tracking
        registrar.RegisterSingleton<IHttpMessageTrackingService, HttpMessageTrackingService>();

        // Event data serialization
        registrar.RegisterSingleton<IEventDataSerializer, EventDataSerializer>();
    }
}
