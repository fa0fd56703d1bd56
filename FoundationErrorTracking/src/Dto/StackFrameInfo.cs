using Newtonsoft.Json;

namespace Foundation.ErrorTracking.Dto
{
    /// <summary>
    /// One frame of an <see cref="ExceptionInfo"/>'s stack trace; file and line are known only
    /// where debug symbols were.
    /// </summary>
    public sealed class StackFrameInfo
    {
        [JsonProperty("className")]
        public string? ClassName { get; set; }

        [JsonProperty("methodName")]
        public string? MethodName { get; set; }

        [JsonProperty("fileName")]
        public string? FileName { get; set; }

        [JsonProperty("lineNumber")]
        public int LineNumber { get; set; }
    }
}
