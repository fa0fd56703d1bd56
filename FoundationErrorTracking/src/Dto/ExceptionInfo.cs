using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Foundation.ErrorTracking.Dto
{
    /// <summary>
    /// An exception as data: what an error report carries, and what a program hands to the
    /// diagnostics tool as JSON.
    /// </summary>
    public sealed class ExceptionInfo
    {
        /// <summary>
        /// The full name of the exception type.
        /// </summary>
        [JsonProperty("type")]
        public string Type { get; set; } = string.Empty;

        [JsonProperty("message")]
        public string Message { get; set; } = string.Empty;

        [JsonProperty("stackTrace")]
        public string? StackTrace { get; set; }

        /// <summary>
        /// The stack frames, innermost (where it was thrown) first.
        /// </summary>
        [JsonProperty("frames")]
        public IReadOnlyList<StackFrameInfo> Frames { get; set; } = Array.Empty<StackFrameInfo>();

        [JsonProperty("innerExceptions")]
        public IReadOnlyList<ExceptionInfo> InnerExceptions { get; set; } = Array.Empty<ExceptionInfo>();
    }
}
