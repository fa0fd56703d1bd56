/*
 * Telemetry event named av_version whose only payload is a string-to-string map, serialized under
 * the JSON key details.
 */
using System.Collections.Generic;
using Foundation.Tracking.Declarative;
using Newtonsoft.Json;

namespace Suite.Service.Av.Tracking;

[EventMetadata("av_version")]
internal class EngineInfoEvent
{
    private readonly Dictionary<string, string> _details;

    [JsonProperty("details")]
    public Dictionary<string, string> Details => _details;

    public EngineInfoEvent()
    {
        _details = new Dictionary<string, string>();
    }
}
