/*
 * Holds process-wide name/value pairs that are merged into every event's property bag. Additions
 * replace an immutable dictionary atomically, so UpdateProperties always reads a complete
 * snapshot.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using Foundation.Common.Data;

using static System.Collections.Immutable.ImmutableInterlocked;
using static Foundation.Annotations.Check;

namespace Foundation.Tracking.Distribution.Events
{
    internal sealed class GlobalPropertiesEventBuilder : IEventBuilder, IGlobalPropertyAppender
    {
        #region Fields

        private ImmutableDictionary<string, object> _globalProperties = ImmutableDictionary<string, object>.Empty;

        #endregion


        #region Implementation of IGlobalPropertyAppender

        public void AddGlobalProperty(string name, object value)
        {
            NotEmpty(name, nameof(name));
            // ImmutableInterlocked retries until its swap succeeds, and the update delegate
            // returns the new value, so adding the same name twice keeps the last value.
            AddOrUpdate(ref _globalProperties, name, value, (e, _) => value);
        }

        #endregion


        #region Implementation of IEventBuilder

        public IReadOnlyDictionary<string, object> UpdateProperties(string eventName, IReadOnlyDictionary<string, object> propertiesBag)
        {
            return propertiesBag.Merge(_globalProperties);
        }

        #endregion
    }
}
