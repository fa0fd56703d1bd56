using System;
using System.Collections.Generic;
using Foundation.Annotations;
using Foundation.Tracking.Declarative;
using JetBrains.Annotations;
using NotNullAttribute = JetBrains.Annotations.NotNullAttribute;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json.Linq;

namespace Foundation.Tracking;

/// <summary>
///     Resolves event metadata and forwards events to the upstream tracker.
/// </summary>
internal sealed class MetaEventTracker : IMetaEventTracker
{
    private readonly ILogger _eventLogger;
    private readonly IEventMetadataProvider _metadataProvider;

    // This is the first tracker. It takes try to deserialize and construct fully hydrated metadata here.
    // The serialized event logger stream gets this later on and just needs to deal with the incomplete event.
    private readonly IEventTracker _upstream;

    /// <summary>
    ///     ctor.
    /// </summary>
    /// <param name="logger">Used to collect missing event models.</param>
    /// <param name="upstream">The next tracker in the chain.</param>
    /// <param name="metadataProvider">
    ///     This tracker is first in the chain. It take responsibility for collecting event metadata and
    ///     forwarding it.
    /// </param>
    public MetaEventTracker(
        [NotNull] ILogger<MetaEventTracker> logger, [NotNull] IEventTracker upstream,
        [NotNull] IEventMetadataProvider metadataProvider)
    {
        _eventLogger = Check.NotNull(logger, nameof(logger));
        _upstream = Check.NotNull(upstream, nameof(upstream));
        _metadataProvider = Check.NotNull(metadataProvider, nameof(metadataProvider));
    }

    /// <summary>
    /// Explicit metadata, when given, skips the provider lookup and the missing-mapping log.
    /// </summary>
    public void Track<TEvent>(TEvent instance, EventMetadata? forcedMetadata = null) where TEvent : class
    {
        Check.NotNull(instance, nameof(instance));

        // The event is turned into a plain dictionary through its JSON form, so only members
        // Newtonsoft.Json serializes reach the payload.
        var payload = JObject.FromObject(instance)
                             .ToObject<Dictionary<string, object>>() ??
                      throw new InvalidOperationException($"Could not process payload of event of type {instance.GetType()}.");

        // Try to fetch early bound metadata for the event. This does not catch form subclasses
        var typedMetadata = forcedMetadata ?? _metadataProvider.GetEventMetadata<TEvent>();

        // Metadata is looked up by the static type TEvent, not the runtime type, so a subclass
        // passed as its base type gets the base's metadata.
        if (typedMetadata == null)
        {
            // A missing mapping is logged but not fatal; generated metadata is used instead and
            // the event is still forwarded.
            _eventLogger.LogError("Missing information for early bound Event of type {Type}; Please upgrade mapping thesaurus", 
                 typeof(TEvent));

            typedMetadata = _metadataProvider.GenerateEventMetadata<TEvent>();
        }

        _upstream.Track(typedMetadata, payload);
    }
}
