using System;
using System.Collections.Generic;
using Foundation.Annotations;
using Foundation.Tracking;

namespace Foundation.Installer.Common.Tracking
{
    /// <summary>
    /// Holds multiple event trackers and helps to track event for all.
    /// </summary>
    /// <seealso cref="IEventTracker" />
    internal sealed class CompositeEventTracker : IEventTracker
    {
        /// <summary>
        /// A HashSet means the same tracker instance is held once, however often it is composed.
        /// Its order of calls is not guaranteed.
        /// </summary>
        private readonly HashSet<IEventTracker> _trackers;

        /// <summary>
        /// Initializes a new instance of the <see cref="CompositeEventTracker" /> class.
        /// </summary>
        public CompositeEventTracker()
        {
            _trackers = new HashSet <IEventTracker>();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CompositeEventTracker" /> class.
        /// </summary>
        /// <param name="compositee">The compositee.</param>
        public CompositeEventTracker(IEventTracker compositee)
            : this()
        {
            // Goes through Compose, so a null single tracker throws.
            Compose(compositee);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CompositeEventTracker" /> class.
        /// </summary>
        /// <param name="trackers">The trackers.</param>
        public CompositeEventTracker(IEnumerable<IEventTracker> trackers)
            : this()
        {
            Compose(trackers);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CompositeEventTracker" /> class.
        /// </summary>
        /// <param name="trackers">The trackers.</param>
        public CompositeEventTracker(params IEventTracker[] trackers)
            : this()
        {
            Compose(trackers);
        }

        /// <summary>
        /// Composes the specified compositee.
        /// </summary>
        /// <param name="compositee">The compositee.</param>
        /// <returns>Same composite instance that allows to compose additional items.</returns>
        public IEventTracker Compose([NotNull] IEventTracker compositee)
        {
            Check.NotNull(compositee, nameof(compositee));

            // Adding an existing instance again has no effect.
            _trackers.Add(compositee);

            return this;
        }

        /// <summary>
        /// Composes the specified trackers.
        /// </summary>
        /// <param name="trackers">The trackers.</param>
        /// <returns>Same composite instance that allows to compose additional items.</returns>
        /// <exception cref="ArgumentNullException">All arguments are expected to be specified.</exception>
        public IEventTracker Compose([NotNull] IEnumerable<IEventTracker> trackers)
        {
            Check.NotNull(trackers, nameof(trackers));

            foreach (var eventTracker in trackers)
            {
                // Items in the sequence are not null-checked, unlike the single-item overload.
                _trackers.Add(eventTracker);
            }

            return this;
        }

        /// <summary>
        /// Composes the specified trackers.
        /// </summary>
        /// <param name="trackers">The trackers.</param>
        /// <returns>Same composite instance that allows to compose additional items.</returns>
        /// <exception cref="ArgumentNullException">All arguments are expected to be specified.</exception>
        public IEventTracker Compose([NotNull] params IEventTracker[] trackers)
        {
            Check.NotNull(trackers, nameof(trackers));

            foreach (var eventTracker in trackers)
            {
                // Items in the array are not null-checked, unlike the single-item overload.
                _trackers.Add(eventTracker);
            }

            return this;
        }

        #region Overrides of EventTracking

        /// <summary>
        /// Tracks event with payload.
        /// </summary>
        /// <param name="eventMetadata">The event metadata.</param>
        /// <param name="payload">The payload.</param>
        /// <exception cref="System.ArgumentNullException"><see cref="EventMetadata.Name"/> is a required value.</exception>
        public void Track(EventMetadata eventMetadata, IReadOnlyDictionary<string, object> payload)
        {
            // Trackers run one after another. An exception stops the remaining ones, and the set
            // must not be changed during the loop.
            foreach (var tracking in _trackers)
            {
                tracking.Track(eventMetadata, payload);
            }
        }

        #endregion
    }
}
