/*
 * Holds one exception for serialization: its type name, message and a nested StackTrace of frames,
 * all set through object initializers.
 */
using Newtonsoft.Json;

namespace Foundation.ErrorTracking.Sentry.Model;

/// <summary>
/// Exception data.
/// </summary>
internal class Exception
{
    private readonly string type = string.Empty;

    private readonly string message = string.Empty;

    private readonly StackTrace stackTrace;

    [JsonProperty( "type" )]
    public string Type { get => type; init => type = value; }

    /// <summary>
    /// The message is written under the key "value", not "message".
    /// </summary>
    [JsonProperty( "value" )]
    public string Message { get => message; init => message = value; }

    [JsonProperty( "stacktrace" )]
    public StackTrace StackTrace { get => stackTrace; init => stackTrace = value; }
}
