using System;
using System.Collections.Generic;
using System.Text;
using Foundation.Annotations;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Foundation.Tracking
{
    /// <summary>
    /// One tracked event as a backend receives it: its serialized data (UTF-8 JSON, see
    /// <see cref="IEventDataSerializer"/>) and when it was created.
    /// </summary>
    public sealed class EventRecord
    {
        public EventRecord(byte[] data, DateTimeOffset createdAt)
        {
            Data = Check.NotNull(data, nameof(data));
            CreatedAt = createdAt;
        }

        public byte[] Data { get; }

        public DateTimeOffset CreatedAt { get; }

        /// <summary>
        /// The data as a property bag; nested objects stay JSON objects.
        /// </summary>
        public IDictionary<string, object> ToDictionary() =>
            JObject.Parse(Encoding.UTF8.GetString(Data)).ToObject<Dictionary<string, object>>()!;

        public string ToStringJson(bool indented) =>
            JToken.Parse(Encoding.UTF8.GetString(Data)).ToString(indented ? Formatting.Indented : Formatting.None);
    }
}
