/*
 * Describes app data for JSON serialization, pairing a constant type tag with an init-only device
 * hash.
 */
using Newtonsoft.Json;

namespace Foundation.ErrorTracking.Sentry.Model;

/// <summary>
/// Sentry model.
/// <para/>
/// <see href="https://develop.sentry.dev/sdk/envelopes/#event-data"/>
/// </summary>
internal class App
{
    private readonly string type = "event";

    [JsonProperty( "type" )]
    public string Type => type;

    [JsonProperty( "device_app_hash" )]
    public string DeviceHash { get; init; }
}
