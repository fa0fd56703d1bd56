using System;
using System.Collections.Generic;
using Foundation.Tracking;

namespace Foundation.Installer.Common.Tracking
{
    /// <summary>
    /// No efficacy <see cref="IEventTracker"/> that can be used for specific cases.
    /// </summary>
    /// <seealso cref="IEventTracker" />
    public sealed class DummyEventTracker : IEventTracker
    {
        #region Overrides of EventTracking

        /// <summary>
        /// Tracks event with payload.
        /// </summary>
        /// <param name="eventMetadata">The event metadata.</param>
        /// <param name="payload">The payload.</param>
        /// <exception cref="ArgumentNullException"><see cref="EventMetadata.Name"/> is a required value.</exception>
        public void Track(EventMetadata eventMetadata, IReadOnlyDictionary<string, object>? payload)
        {
            // noop
        }

        #endregion
    }
}
