using System;
using System.Collections.Generic;
using Foundation.Annotations;
using Foundation.Tracking;

namespace Foundation.Installer.Common.Tracking
{
    /// <summary>
    /// Tracker that executes when conditions are met.
    /// </summary>
    /// <seealso cref="IEventTracker" />
    internal sealed class ConditionalEventTrackerDecorator : IEventTracker
    {
        private readonly ICondition _condition;
        private readonly IEventTracker _decoratee;

        /// <summary>
        /// Initializes a new instance of the <see cref="ConditionalEventTrackerDecorator" /> class.
        /// </summary>
        /// <param name="decoratee">The decoratee.</param>
        /// <param name="condition">The condition.</param>
        /// <exception cref="ArgumentNullException">All arguments are expected to be specified.</exception>
        public ConditionalEventTrackerDecorator([NotNull] IEventTracker decoratee, [NotNull] ICondition condition)
        {
            // Both arguments are checked once here, so Track does not need to null-check them.
            _decoratee = Check.NotNull(decoratee, nameof(decoratee));
            _condition = Check.NotNull(condition, nameof(condition));
        }

        #region Overrides of EventTracking

        /// <summary>
        /// Tracks event with payload.
        /// </summary>
        /// <param name="eventMetadata">The event metadata.</param>
        /// <param name="payload">The payload.</param>
        /// <exception cref="ArgumentNullException"><see cref="EventMetadata.Name"/> is a required value.</exception>
        public void Track(EventMetadata eventMetadata, IReadOnlyDictionary<string, object> payload)
        {
            // The condition is read again on every call, so its value can change between events.
            if (!_condition.Condition)
            {
                return;
            }

            _decoratee.Track(eventMetadata, payload);
        }

        #endregion
    }
}
