/*
 * Models an event item header: a constant type tag and an init-only length, both serialized by
 * Newtonsoft.Json under their attribute names.
 */
using Newtonsoft.Json;

namespace Foundation.ErrorTracking.Sentry.Model;

/// <summary>
/// Sentry model.
/// <para/>
/// <see href="https://develop.sentry.dev/sdk/envelopes/#event-data"/>
/// </summary>
internal class Event
{
    private readonly string type = "event";

    private readonly int length;

    [JsonProperty( "type" )]
    public string Type => type;

    [JsonProperty( "length" )]
    public int Length { get => length; init => length = value; }
}
