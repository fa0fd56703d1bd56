using System;
using System.Diagnostics;
using Newtonsoft.Json;

namespace Foundation.ErrorTracking.AppCenter.Model
{
    /// <summary>
    /// Crash entry: an error that ended the process, serialized alongside the base Log fields.
    /// </summary>
    [JsonObject(JsonIdentifier)]
    internal class ManagedErrorLog : Log
    {
        internal const string JsonIdentifier = "managedError";
        internal const string Type = JsonIdentifier;

        /// <summary>
        /// The constructor fills ProcessId and Architecture. Values from an object initializer are
        /// assigned afterwards and replace them.
        /// </summary>
        public ManagedErrorLog()
        {
            ProcessId = Process.GetCurrentProcess().Id;
            Architecture = Environment.GetEnvironmentVariable("PROCESSOR_ARCHITEW6432");
        }

        [JsonProperty(PropertyName = "exception")]
        public ExceptionDto Exception { get; init; }

        [JsonProperty(PropertyName = "fatal")]
        public bool Fatal { get; init; }

        [JsonProperty(PropertyName = "processId")]
        public int ProcessId { get; init; }

        [JsonProperty(PropertyName = "processName")]
        public string ProcessName { get; init; }

        /// <summary>
        /// LogSerializer writes this as ISO 8601 in UTC. PropertiesProvider supplies the launch
        /// time already converted to UTC.
        /// </summary>
        [JsonProperty(PropertyName = "appLaunchTimestamp")]
        public DateTime AppLaunchTimestamp { get; init; }

        [JsonProperty(PropertyName = "architecture")]
        public string Architecture { get; init; }
    }
}
