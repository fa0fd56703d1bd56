/*
 * Describes a tracker plugin: a feature name, an event record factory, and immutable sets of
 * blacklisted event and property names.
 */
using System.Collections.Immutable;

namespace Foundation.Tracking.AuraPlatform.Abstraction
{
    public interface IPlatformEventTrackerPlugin
    {
        string Feature { get; }

        IPlatformEventRecordFactory EventRecordFactory { get; }

        ImmutableHashSet<string> EventsBlackList { get; }

        ImmutableHashSet<string> PropertiesBlackList { get; }
    }
}
