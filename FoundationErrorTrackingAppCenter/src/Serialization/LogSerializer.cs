using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Foundation.Annotations;
using Foundation.ErrorTracking.AppCenter.Model;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Foundation.ErrorTracking.AppCenter.Serialization
{
    /// <summary>
    /// Writes logs as JSON, each with a "type" property naming its registered log type.
    /// </summary>
    internal static class LogSerializer
    {
        /// <summary>
        /// The label of a batch of attachment logs.
        /// </summary>
        public const string Attachment = "attachments";

        private const string TypeProperty = "type";

        /// <summary>
        /// Lookups use the exact runtime type, so a subclass of a registered log type needs its own
        /// entry.
        /// </summary>
        private static readonly ConcurrentDictionary<Type, string> TypeNames = new ConcurrentDictionary<Type, string>();

        private static readonly JsonSerializer Serializer = JsonSerializer.Create(new JsonSerializerSettings
        {
            NullValueHandling = NullValueHandling.Ignore,
            DateFormatHandling = DateFormatHandling.IsoDateFormat,
            DateTimeZoneHandling = DateTimeZoneHandling.Utc
        });

        public static void AddLogType(string typeName, Type type)
        {
            Check.NotEmpty(typeName, nameof(typeName));
            Check.NotNull(type, nameof(type));

            // Adding a type again replaces its name instead of throwing.
            TypeNames[type] = typeName;
        }

        public static string Serialize(LogContainer container)
        {
            Check.NotNull(container, nameof(container));

            var logs = new JArray();
            foreach (var log in container.Logs)
            {
                logs.Add(ToJson(log));
            }

            // The output is compact, with no whitespace. An empty container gives {"logs":[]}.
            return new JObject { ["logs"] = logs }.ToString(Formatting.None);
        }

        public static string Serialize(Log log) => ToJson(Check.NotNull(log, nameof(log))).ToString(Formatting.None);

        /// <summary>
        /// Throws for a log type that was never added.
        /// </summary>
        private static JObject ToJson(Log log)
        {
            if (!TypeNames.TryGetValue(log.GetType(), out var typeName))
            {
                throw new JsonSerializationException($"Log type {log.GetType()} is not registered.");
            }

            var json = JObject.FromObject(log, Serializer);
            // AddFirst makes "type" the first property of each log object.
            json.AddFirst(new JProperty(TypeProperty, typeName));
            return json;
        }
    }
}
