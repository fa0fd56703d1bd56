/*
 * Describes the device for serialization: a fixed type tag plus name, model, manufacturer and
 * screen resolution, each settable only at initialization.
 */
using Newtonsoft.Json;

namespace Foundation.ErrorTracking.Sentry.Model;

/// <summary>
/// Sentry model.
/// <para/>
/// <see href="https://develop.sentry.dev/sdk/event-payloads/device/"/>
/// </summary>
internal class Device
{
    private readonly string type = "device";

    /// <summary>
    /// Only the name defaults to empty; the other fields stay null when the initializer does not
    /// set them.
    /// </summary>
    private readonly string name = string.Empty;

    private readonly string model;

    private readonly string manufacturer;

    private readonly string screenResolution;

    [JsonProperty( "type" )]
    public string Type => type;

    [JsonProperty( "name" )]
    public string Name { get => name; init => name = value; }

    [JsonProperty( "model" )]
    public string Model { get => model; init => model = value; }

    [JsonProperty( "manufacturer" )]
    public string Manufacturer { get => manufacturer; init => manufacturer = value; }

    /// <summary>
    /// Stored and written as given, with no format check.
    /// </summary>
    [JsonProperty( "screen_resolution" )]
    public string ScreenResolution { get => screenResolution; init => screenResolution = value; }
}
