/*
 * Describes the runtime for serialization with a constant type tag and an init-only raw
 * description.
 */
using Newtonsoft.Json;

namespace Foundation.ErrorTracking.Sentry.Model;

/// <summary>
/// Sentry model.
/// <para/>
/// <see href="https://develop.sentry.dev/sdk/event-payloads/contexts/#runtime-context"/>
/// </summary>
internal class Runtime
{
    /// <summary>
    /// Type exposes only a getter, so this value is the same on every instance.
    /// </summary>
    private readonly string type = "browser";

    private readonly string description;

    [JsonProperty( "type" )]
    public string Type => type;

    [JsonProperty( "raw_description" )]
    public string Description { get => description; init => description = value; }
}
