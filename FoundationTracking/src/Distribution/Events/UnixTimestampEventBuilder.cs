/*
 * Adds the current UTC time as a Unix timestamp to each event's property bag under a configured
 * property name. The constructor selects milliseconds or seconds, defaulting to milliseconds, and
 * UpdateProperties reads the clock once per event before merging.
 */
using System;
using System.Collections.Generic;
using Foundation.Common.Data;
using Foundation.Common.Data.Coding;

using static Foundation.Annotations.Check;

namespace Foundation.Tracking.Distribution.Events
{
    public sealed class UnixTimestampEventBuilder : IEventBuilder
    {
        #region Fields

        private readonly string _timestampPropertyName;
        private readonly UnixTimeKind _unixTimeKind;

        #endregion


        #region Constructors

        public UnixTimestampEventBuilder(string timestampPropertyName)
            : this(timestampPropertyName, UnixTimeKind.Milliseconds)
        {
        }

        public UnixTimestampEventBuilder(string timestampPropertyName, UnixTimeKind unixTimeKind)
        {
            _timestampPropertyName = NotEmpty(timestampPropertyName, nameof(timestampPropertyName));
            // Kept as given without validation; UpdateProperties treats every value other than
            // Milliseconds as seconds.
            _unixTimeKind = unixTimeKind;
        }

        #endregion


        #region Implementation of IEventBuilder

        public IReadOnlyDictionary<string, object> UpdateProperties(string eventName, IReadOnlyDictionary<string, object> propertiesBag)
        {
            NotEmpty(eventName, nameof(eventName));
            NotNull(propertiesBag, nameof(propertiesBag));

            // The same instant gives a value about 1000 times larger in milliseconds, e.g.
            // 1700000000123 versus 1700000000, so consumers must know which kind is configured.
            var timestamp = _unixTimeKind == UnixTimeKind.Milliseconds ? DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() : DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            var metaInformation = new Dictionary<string, object> { { _timestampPropertyName, timestamp } };

            return propertiesBag.Merge(metaInformation);
        }

        #endregion
    }
}
