using Foundation.Tracking.Declarative;
using Newtonsoft.Json;

namespace Foundation.Tracking.Web
{
    /// <summary>
    /// Represents the event that is logged when an outgoing HTTP response is completed.
    /// </summary>
    [EventMetadata("api_response")]
    public class HttpResponseEvent
    {
        /// <summary>
        /// The unique ID for the request that initiated this response.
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
        /// Gets the number of milliseconds to complete this request / response.
        /// </summary>
        [JsonProperty("duration")]
        public long Duration { get; set; }

        /// <summary>
        /// Gets or sets the error code for this event, if applicable.
        /// </summary>
        [JsonProperty("error_code")]
        public int ErrorCode { get; set; }

        /// <summary>
        /// Gets or sets the description for the error, if any.
        /// </summary>
        [JsonProperty("error")]
        public string ErrorDescription { get; set; }

        /// <summary>
        /// The timestamp when this event occurred.
        /// </summary>
        [JsonIgnore]
        public long Timestamp { get; set; }
    }
}
