/*
 * Carries attachment header fields serialized by Newtonsoft.Json with a constant type and an
 * init-only length and file name.
 */
using Newtonsoft.Json;

namespace Foundation.ErrorTracking.Sentry.Model;

/// <summary>
/// Sentry model.
/// <para/>
/// <see href="https://develop.sentry.dev/sdk/envelopes/#attachment-headers"/>
/// </summary>
internal class Attachment
{
    private readonly string type = "attachment";

    private readonly int length;

    /// <summary>
    /// Empty by default, so an unset file name is written as an empty string, not null.
    /// </summary>
    private readonly string fileName = string.Empty;

    [JsonProperty( "type" )]
    public string Type => type;

    [JsonProperty( "length" )]
    public int Length { get => length; init => length = value; }

    [JsonProperty( "filename" )]
    public string FileName { get => fileName; init => fileName = value; }
}
