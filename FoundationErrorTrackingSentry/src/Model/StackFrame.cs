using Newtonsoft.Json;

namespace Foundation.ErrorTracking.Sentry.Model;

/// <summary>
/// Frame within the stack trace.
/// </summary>
internal class StackFrame
{
    /// <summary>
    /// The JSON keys differ from the property names: Method maps to "raw_function" and File maps to
    /// "module".
    /// </summary>
    [JsonProperty( "raw_function" )]
    public string Method { get; init; }

    [JsonProperty( "module" )]
    public string File { get; init; }

    [JsonProperty( "lineno" )]
    public int Line { get; init; }
}
