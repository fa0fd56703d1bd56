/*
 * Resolves event metadata for a class type T in two ways. GetEventMetadata reads an
 * EventMetadataAttribute from T and keeps the result in a static slot private to T.
 * GenerateEventMetadata ignores any attribute and builds a name from T's type name.
 */
using System.Reflection;
using Foundation.Common.Extensions;

using static Foundation.Annotations.Check;

namespace Foundation.Tracking.Declarative
{
    internal sealed class HeuristicEventMetadata : IEventMetadataProvider
    {
        #region Private methods

        private static string CreateDefaultName(string type)
        {
            NotEmpty(type, nameof(type));

            // Skips a leading 'I' followed by an upper-case letter so interface names drop their
            // prefix; other type names starting with 'I' keep their first letter.
            var offset = type[0] == 'I' && type.Length > 1 && char.IsUpper(type[1]) ? 1 : 0;

            return type.ToSnakeCase(offset);
        }

        #endregion


        #region Implementation of IEventMetadataProvider

        public EventMetadata GetEventMetadata<T>() where T : class
        {
            // The slot is only filled when T carries the attribute, so a type without it returns
            // null and repeats the reflection lookup on every call.
            if (EventMetadataCache<T>.EventMetadata == null)
            {
                var attribute = typeof(T).GetCustomAttribute<EventMetadataAttribute>();

                if (attribute != null)
                {
                    EventMetadataCache<T>.EventMetadata = new EventMetadata(attribute.EventName, attribute.SourceName, attribute.Target);
                }
            }

            return EventMetadataCache<T>.EventMetadata;
        }

        /// <summary>
        /// Builds fresh metadata on every call without touching the cache, so the result never
        /// depends on an attribute.
        /// </summary>
        public EventMetadata GenerateEventMetadata<T>() where T : class
        {
            return new EventMetadata(CreateDefaultName(typeof(T).Name));
        }

        #endregion


        /// <summary>
        /// Each closed type such as EventMetadataCache&lt;HttpRequestEvent&gt; has its own static
        /// field, giving one cache entry per T without any dictionary.
        /// </summary>
        private static class EventMetadataCache<T>
        {
            #region Fields

            private static EventMetadata _eventMetadata;

            #endregion


            #region Properties

            public static EventMetadata EventMetadata
            {
                get => _eventMetadata;
                set => _eventMetadata = value;
            }

            #endregion
        }

    }
}
