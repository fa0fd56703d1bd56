/*
 * Telemetry event sent under other_report that describes a terminated process, carrying the
 * action, file name and file path as required JSON properties.
 */
using Foundation.Tracking.Declarative;

namespace Suite.Service.Av.Tracking;

[EventMetadata("other_report")]
internal class RansomwareProcessTerminatedEvent
{
    [Newtonsoft.Json.JsonProperty("action")]
    public required string Action { get; init; }

    [Newtonsoft.Json.JsonProperty("name")]
    public required string FileName { get; init; }

    [Newtonsoft.Json.JsonProperty("path")]
    public required string FilePath { get; init; }
}
