using System;
using Foundation.Annotations;
using Newtonsoft.Json;

namespace Foundation.ErrorTracking.AppCenter.Model
{
    /// <summary>
    /// A file (or one chunk of it) attached to the error log whose id is <see cref="ErrorId"/>.
    /// </summary>
    [JsonObject(JsonIdentifier)]
    internal class ErrorAttachmentLog : Log
    {
        internal const string JsonIdentifier = "errorAttachment";
        internal const string Type = JsonIdentifier;

        [JsonProperty(PropertyName = "errorId")]
        public Guid ErrorId { get; set; }

        [JsonProperty(PropertyName = "contentType")]
        public string ContentType { get; init; }

        [JsonProperty(PropertyName = "fileName")]
        public string FileName { get; init; }

        /// <summary>
        /// Serialized as base64.
        /// </summary>
        [JsonProperty(PropertyName = "data")]
        public byte[] Data { get; init; }

        /// <summary>
        /// The number of bytes attached.
        /// </summary>
        [JsonIgnore]
        public int Size => Data?.Length ?? 0;

        public static ErrorAttachmentLog AttachmentWithBinary(byte[] data, string fileName, string contentType)
        {
            Check.NotNull(data, nameof(data));

            return new ErrorAttachmentLog { Data = data, FileName = fileName, ContentType = contentType };
        }

        /// <summary>
        /// The bytes are copied, so the caller may reuse its buffer.
        /// </summary>
        public static ErrorAttachmentLog AttachmentWithBinary(ReadOnlySpan<byte> data, string fileName, string contentType) =>
            AttachmentWithBinary(data.ToArray(), fileName, contentType);
    }
}
