using Foundation.Annotations;
using Foundation.Tracking.Declarative;

namespace Foundation.Tracking
{
    /// <summary>
    /// What an event is: its name, the feature it comes from and the backends it is meant for (an
    /// empty target means every backend).
    /// </summary>
    public sealed class EventMetadata
    {
        public EventMetadata(string eventName)
            : this(eventName, string.Empty, EventTarget.NotSpecified)
        {
        }

        public EventMetadata(string eventName, string sourceName, EventTarget target)
        {
            EventName = Check.NotNull(eventName, nameof(eventName));
            SourceName = Check.NotNull(sourceName, nameof(sourceName));
            Target = Check.NotNull(target, nameof(target));
        }

        public string EventName { get; }

        public string SourceName { get; }

        public EventTarget Target { get; }
    }
}
