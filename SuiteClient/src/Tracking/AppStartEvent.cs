/*
 * Payload of the "app_start" tracked event, serialized as two JSON string fields, reason and
 * source.
 */
using Foundation.Tracking.Declarative;
using Newtonsoft.Json;

namespace Suite.Client.Tracking
{
    [EventMetadata ("app_start")]
    public class AppStartEvent
    {
        [JsonProperty ("reason")]
        public string Reason { get; init; }

        [JsonProperty ("source")]
        public string Source { get; init; }
    }
}
