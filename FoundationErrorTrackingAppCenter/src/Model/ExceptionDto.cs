/*
 * Serializable description of one exception for a handled-error log, nesting further ExceptionDto
 * instances for inner exceptions so a whole exception chain forms a tree. All properties are
 * init-only, so a DTO is fixed once its object initializer finishes.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Foundation.ErrorTracking.AppCenter.Model
{
    public class ExceptionDto
    {
        private readonly string _type;
        private readonly string _message;
        private readonly string _stackTrace;
        private readonly IReadOnlyList<StackFrame> _frames;
        private readonly IReadOnlyList<ExceptionDto> _innerExceptions;

        /// <summary>
        /// Required.Always makes Json.NET throw when this is null during serialization or missing
        /// during deserialization; the same holds for Message.
        /// </summary>
        [JsonProperty(PropertyName = "type", Required = Required.Always)]
        public string Type
        {
            get => _type;
            init => _type = value;
        }

        [JsonProperty(PropertyName = "message", Required = Required.Always)]
        public string Message
        {
            get => _message;
            init => _message = value;
        }

        [JsonProperty(PropertyName = "stackTrace")]
        public string StackTrace
        {
            get => _stackTrace;
            init => _stackTrace = value;
        }

        [JsonProperty(PropertyName = "frames")]
        public IReadOnlyList<StackFrame> Frames
        {
            get => _frames;
            init => _frames = value;
        }

        /// <summary>
        /// Each entry has the same shape as this type, so nesting can go to any depth.
        /// </summary>
        [JsonProperty(PropertyName = "innerExceptions")]
        public IReadOnlyList<ExceptionDto> InnerExceptions
        {
            get => _innerExceptions;
            init => _innerExceptions = value;
        }
    }
}
