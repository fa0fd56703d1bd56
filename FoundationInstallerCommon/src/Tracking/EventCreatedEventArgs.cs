using System;
using System.Collections.Generic;
using Foundation.Annotations;

namespace Foundation.Installer.Common.Tracking
{
    /// <summary>
    /// Provides info related to the event.
    /// </summary>
    public sealed class EventCreatedEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EventCreatedEventArgs"/> class.
        /// </summary>
        /// <param name="name">Event name.</param>
        /// <param name="payload">Event payload.</param>
        /// <exception cref="ArgumentException">Please specify valid event name.</exception>
        public EventCreatedEventArgs(string name, [CanBeNull] IReadOnlyDictionary<string, object?>? payload)
        {
            // Whitespace-only names are rejected as well as null and empty ones.
            if (string.IsNullOrWhiteSpace(name))
            {
                throw new ArgumentException("Please specify valid event name.");
            }

            Name = name;
            // A null payload becomes an empty dictionary, so Payload is never null.
            Payload = payload ?? new Dictionary<string, object?>();
        }

        /// <summary>
        /// Gets the name of the event.
        /// </summary>
        /// <value>
        /// The name of the event.
        /// </value>
        public string Name { get; }

        /// <summary>
        /// Gets the payload.
        /// </summary>
        /// <value>
        /// The payload.
        /// </value>
        public IReadOnlyDictionary<string, object?> Payload { get; }
    }
}
