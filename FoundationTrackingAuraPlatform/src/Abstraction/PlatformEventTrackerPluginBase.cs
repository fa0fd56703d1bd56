/*
 * Base for per-feature tracker plugins. It holds the record factory that builds a plugin's records
 * and exposes the event and property black lists that PlatformEventTracker checks before building
 * one. The defaults are shared static immutable sets. Derived plugins must name their Feature and
 * can override the lists to replace them.
 */
using System.Collections.Immutable;
using Foundation.Annotations;
namespace Foundation.Tracking.AuraPlatform.Abstraction;
/// <summary>
///     Provides basic implementation of feature specific event tracker.
/// </summary>
public abstract class PlatformEventTrackerPluginBase : IPlatformEventTrackerPlugin
{
    /// <summary>
    /// Media playback events that are dropped by default.
    /// </summary>
    private static readonly ImmutableHashSet<string> BaseEventsBlackList
        = ImmutableHashSet.Create(
            StandardEvents.MediaAssetPlayBegin,
            StandardEvents.MediaAssetPlayEnd,
            StandardEvents.MediaAssetPlayHeartbeat,
            StandardEvents.MediaAssetPlaySeek);
    /// <summary>
    /// Property keys that are stripped by default, at every nesting level of the payload.
    /// </summary>
    private static readonly ImmutableHashSet<string> BasePropertiesBlackList
        = ImmutableHashSet.Create(
            StandardProperties.VisitDuration,
            StandardProperties.PageViewIndex,
            StandardProperties.PageViewTime,
            StandardProperties.PageViewUri,
            StandardProperties.User);
    private readonly IPlatformEventRecordFactory _eventRecordFactory;
    protected PlatformEventTrackerPluginBase(IPlatformEventRecordFactory eventRecordFactory)
    {
        Check.NotNull(eventRecordFactory, nameof(eventRecordFactory));
        _eventRecordFactory = eventRecordFactory;
    }
    public IPlatformEventRecordFactory EventRecordFactory => _eventRecordFactory;
    /// <summary>
    /// An override replaces the default set; to extend it instead, return something like
    /// base.EventsBlackList.Add(...), which yields a new immutable set.
    /// </summary>
    public virtual ImmutableHashSet<string> EventsBlackList => BaseEventsBlackList;
    public virtual ImmutableHashSet<string> PropertiesBlackList => BasePropertiesBlackList;
    public abstract string Feature { get; }
}
