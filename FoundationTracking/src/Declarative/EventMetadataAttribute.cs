using System;
using static Foundation.Annotations.Check;

namespace Foundation.Tracking.Declarative
{
    /// <summary>
    /// Represents metadata that describes an event.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface)]
    public sealed class EventMetadataAttribute : Attribute
    {
        #region Fields

        private readonly string _eventName;
        private readonly string _sourceName;
        private readonly EventTarget _target;

        #endregion


        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="EventMetadataAttribute"/> class.
        /// </summary>
        /// <param name="eventName">
        /// The name of the event.
        /// </param>
        /// <param name="sourceName">
        /// The name of the event source.
        /// </param>
        /// <param name="target">
        /// The <see cref="EventTarget"/> this event must be sent to.
        /// </param>
        public EventMetadataAttribute(string eventName)
            : this(eventName, string.Empty, EventTarget.NotSpecified)
        {
        }

        public EventMetadataAttribute(string eventName, string sourceName, EventTarget target)
        {
            // Null is rejected but empty strings pass, unlike the NotEmpty checks used elsewhere.
            _eventName = NotNull(eventName, nameof(eventName));
            _sourceName = NotNull(sourceName, nameof(sourceName));
            // Callers wanting no destination can pass EventTarget.NotSpecified instead of null.
            _target = NotNull(target, nameof(target));
        }

        #endregion


        /// <summary>
        /// Gets the name of the event.
        /// </summary>
        public string EventName => _eventName;

        /// <summary>
        /// Gets the name of the event source.
        /// </summary>
        public string SourceName => _sourceName;

        /// <summary>
        /// Gets the <see cref="EventTarget"/> this event must be sent to.
        /// </summary>
        public EventTarget Target => _target;
    }
}
