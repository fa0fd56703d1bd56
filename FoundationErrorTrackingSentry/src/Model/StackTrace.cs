using Newtonsoft.Json;

namespace Foundation.ErrorTracking.Sentry.Model;

/// <summary>
/// Stack trace valid at the time this exception was thrown.
/// </summary>
internal class StackTrace
{
    /// <summary>
    /// This defaults to an empty array, so "frames" is serialized as [] rather than null when it is
    /// not set.
    /// </summary>
    [JsonProperty( "frames" )]
    public StackFrame[] StackFrames { get; init; } = [];
}
