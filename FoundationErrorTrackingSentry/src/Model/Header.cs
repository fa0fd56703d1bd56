/*
 * Holds envelope header fields serialized by Newtonsoft.Json; all three are init-only strings that
 * default to empty.
 */
using Newtonsoft.Json;

namespace Foundation.ErrorTracking.Sentry.Model;

/// <summary>
/// Sentry model.
/// <para/>
/// Envelope header.
/// </summary>
internal class Header
{
    private readonly string eventId = string.Empty;
    private readonly string dsn = string.Empty;
    /// <summary>
    /// Kept as a string, so the caller must format the send time before setting it.
    /// </summary>
    private readonly string sentAt = string.Empty;

    [JsonProperty( "event_id" )]
    public string EventId { get => eventId; init => eventId = value; }

    [JsonProperty( "dsn" )]
    public string Dsn { get => dsn; init => dsn = value; }

    [JsonProperty( "sent_at" )]
    public string SentAt { get => sentAt; init => sentAt = value; }
}
