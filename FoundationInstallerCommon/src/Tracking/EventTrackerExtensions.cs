using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Foundation.Annotations;
using Foundation.Tracking;

namespace Foundation.Installer.Common.Tracking
{
    /// <summary>
    /// Tracking related extension methods.
    /// </summary>
    public static class EventTrackerExtensions
    {
        /// <summary>
        /// Creates an instance of <see cref="ConditionalEventTrackerDecorator"/> that wraps decoratee.
        /// </summary>
        /// <param name="decoratee">Event tracker decoratee.</param>
        /// <param name="condition">Track condition.</param>
        /// <returns>New instance of <see cref="IEventTracker"/> that can be used for better code composition.</returns>
        /// <exception cref="ArgumentNullException">Please specify valid event tracker decoratee.</exception>
        /// <exception cref="ArgumentNullException">Please specify valid conditions.</exception>
        public static IEventTracker WithCondition(this IEventTracker decoratee, ICondition condition)
        {
            // Both arguments are checked here; the decorator's constructor checks them again.
            Check.NotNull(decoratee, nameof(decoratee));
            Check.NotNull(condition, nameof(condition));

            return new ConditionalEventTrackerDecorator(decoratee, condition);
        }

        /// <summary>
        /// Creates an instance of <see cref="ConditionalEventTrackerDecorator"/> that wraps decoratee.
        /// </summary>
        /// <param name="decoratee">Event tracker decoratee.</param>
        /// <returns>New instance of <see cref="IEventTracker"/> that can be used for better code composition.</returns>
        /// <exception cref="ArgumentNullException">Please specify valid event tracker decoratee.</exception>
        public static IEventTracker WithCondition<T>(this IEventTracker decoratee)
            where T : ICondition, new()
        {
            // T needs a parameterless constructor, so a new condition is created on every call.
            Check.NotNull(decoratee, nameof(decoratee));

            return decoratee.WithCondition(new T());
        }

        /// <summary>
        /// Creates composition of event trackers.
        /// </summary>
        /// <param name="tracker">Event tracker.</param>
        /// <param name="compositee">Compositee to join.</param>
        /// <returns>New instance of composite event tracker containing the tracker and the compositee instances.</returns>
        /// <exception cref="ArgumentNullException">All arguments are expected to be specified.</exception>
        public static IEventTracker Compose(this IEventTracker tracker, IEventTracker compositee)
        {
            Check.NotNull(tracker, nameof(tracker));
            Check.NotNull(compositee, nameof(compositee));

            // An existing composite is changed in place and returned, so its other holders also
            // see the added tracker.
            if (tracker is CompositeEventTracker composite)
            {
                return composite.Compose(compositee);
            }

            // Uses the params constructor, so passing the same instance twice leaves a single
            // entry.
            return new CompositeEventTracker(tracker, compositee);
        }

        /// <summary>
        /// Creates composition of event trackers.
        /// </summary>
        /// <param name="tracker">Event tracker.</param>
        /// <param name="trackers">Trackers to join.</param>
        /// <returns>New instance of composite event tracker containing the tracker and trackers instances.</returns>
        /// <exception cref="ArgumentNullException">All arguments are expected to be specified.</exception>
        public static IEventTracker Compose(this IEventTracker tracker, IEnumerable<IEventTracker> trackers)
        {
            Check.NotNull(tracker, nameof(tracker));
            Check.NotNull(trackers, nameof(trackers));

            // An existing composite is changed in place and returned, so its other holders also
            // see the added trackers.
            if (tracker is CompositeEventTracker composite)
            {
                return composite.Compose(trackers);
            }

            // The tracker itself is added first, then the sequence.
            return new CompositeEventTracker(tracker).Compose(trackers);
        }

        /// <summary>
        /// Creates composition of event trackers.
        /// </summary>
        /// <param name="tracker">Event tracker.</param>
        /// <param name="trackers">Trackers to join.</param>
        /// <returns>New instance of composite event tracker containing the tracker and trackers instances.</returns>
        /// <exception cref="ArgumentNullException">All arguments are expected to be specified.</exception>
        public static IEventTracker Compose(this IEventTracker tracker, params IEventTracker[] trackers)
        {
            Check.NotNull(tracker, nameof(tracker));
            Check.NotNull(trackers, nameof(trackers));

            // An existing composite is changed in place and returned, so its other holders also
            // see the added trackers.
            if (tracker is CompositeEventTracker composite)
            {
                return composite.Compose(trackers);
            }

            // The tracker itself is added first, then the array.
            return new CompositeEventTracker(tracker).Compose(trackers);
        }

        /// <summary>
        /// Tracks event with payload property placeholder.
        /// </summary>
        /// <param name="tracker">Event tracker.</param>
        /// <param name="eventName">Event name.</param>
        /// <param name="payload">Initial payload.</param>
        /// <exception cref="ArgumentNullException">All arguments are expected to be specified.</exception>
        public static void Track(this IEventTracker tracker, string eventName, IDictionary<string, object>? payload = null)
        {
            Check.NotNull(tracker, nameof(tracker));

            // The caller's dictionary is wrapped, not copied, so later changes to it show through.
            // A null payload becomes an empty one.
            var readOnlyPayload = new ReadOnlyDictionary<string, object>(payload ?? new Dictionary<string, object>(0));
            // This calls the read-only overload by its full name: unqualified, the call would bind to
            // this method (a ReadOnlyDictionary is an IDictionary) and recurse endlessly.
            Foundation.Tracking.EventTrackerExtensions.Track(tracker, eventName, readOnlyPayload);
        }
    }
}
