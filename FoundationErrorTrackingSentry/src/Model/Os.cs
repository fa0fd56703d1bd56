/*
 * Describes the operating system for serialization with a constant type tag and an init-only raw
 * description.
 */
using Newtonsoft.Json;

namespace Foundation.ErrorTracking.Sentry.Model;

/// <summary>
/// Sentry model.
/// <para/>
/// <see href="https://develop.sentry.dev/sdk/event-payloads/contexts/#operating-system-context"/>
/// </summary>
internal class Os
{
    private readonly string type = "os";

    /// <summary>
    /// No default, so an unset description stays null.
    /// </summary>
    private readonly string description;

    [JsonProperty( "type" )]
    public string Type => type;

    [JsonProperty( "raw_description" )]
    public string Description { get => description; init => description = value; }
}
