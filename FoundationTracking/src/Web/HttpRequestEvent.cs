using Foundation.Tracking.Declarative;
using Newtonsoft.Json;

namespace Foundation.Tracking.Web
{
    /// <summary>
    /// Represents the event that is logged for an incoming HTTP request.
    /// </summary>
    [EventMetadata("api_request")]
    public class HttpRequestEvent
    {
        /// <summary>
        /// The unique ID representing the request.
        /// </summary>
        [JsonProperty("api_request_id")]
        public string RequestId { get; set; }

        /// <summary>
        /// The source for this event, such as a URL.
        /// </summary>
        [JsonProperty("source")]
        public string Source { get; set; }

        /// <summary>
        /// The reason for the error, if any.
        /// </summary>
        [JsonProperty("reason")]
        public string Reason { get; set; }

        /// <summary>
        /// The timestamp when this event occurred.
        /// </summary>
        [JsonIgnore]
        public long Timestamp { get; set; }
    }
}
