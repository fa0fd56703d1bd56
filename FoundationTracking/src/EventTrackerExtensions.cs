using System.Collections.Generic;
using Foundation.Annotations;

namespace Foundation.Tracking
{
    /// <summary>
    /// Extension methods for <see cref="IEventTracker"/>.
    /// </summary>
    public static class EventTrackerExtensions
    {
        /// <summary>
        /// Tracks an event known only by its name.
        /// </summary>
        public static void Track([NotNull] this IEventTracker tracker, [NotNull] string eventName, [NotNull] IReadOnlyDictionary<string, object> payload)
        {
            Check.NotNull(tracker, nameof(tracker));

            tracker.Track(new EventMetadata(eventName), payload);
        }
    }
}
