using Newtonsoft.Json;

namespace Foundation.ErrorTracking.AppCenter.Model
{
    /// <summary>
    /// One frame of an <see cref="ExceptionDto"/>.
    /// </summary>
    public class StackFrame
    {
        [JsonProperty(PropertyName = "className")]
        public string? ClassName { get; init; }

        [JsonProperty(PropertyName = "methodName")]
        public string? MethodName { get; init; }

        [JsonProperty(PropertyName = "fileName")]
        public string? FileName { get; init; }

        /// <summary>
        /// Not nullable, so a frame with no line is written as 0 rather than left out.
        /// </summary>
        [JsonProperty(PropertyName = "lineNumber")]
        public int LineNumber { get; init; }
    }
}
