/*
 * Payload of the "sign_in" tracked event; error_code is derived from the error text rather than
 * stored.
 */
using Foundation.Tracking.Declarative;
using Newtonsoft.Json;

namespace Suite.Client.Tracking
{
    [EventMetadata ("sign_in")]
    public class SignInEvent
    {
        [JsonProperty ("action")]
        public string Action { get; init; }

        [JsonProperty ("auth_method")]
        public string AuthMethod { get; init; }

        [JsonProperty ("notes")]
        public string Notes { get; init; }

        [JsonProperty ("error")]
        public string? ErrorDescription { get; set; } = null;

        /// <summary>
        /// For example, ErrorDescription "timeout" serializes error_code as 1, while a null
        /// ErrorDescription gives 0.
        /// </summary>
        [JsonProperty ("error_code")]
        public int ErrorCode => ErrorDescription != null ? 1 : 0;
    }
}
