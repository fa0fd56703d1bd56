using System;
using System.Collections.Generic;
using Foundation.Annotations;
using Foundation.Common.Diagnostics;
using Foundation.Common.Serialization.Json;
using Foundation.Tracking.Declarative;
using Newtonsoft.Json;
using ToStringConverter = Foundation.Common.Serialization.Json.ToStringConverter;

namespace App.Common.Sdk.Diagnostics
{
    /// <summary>
    /// Serialized as one "app_error" event, so the JSON property names below form the event schema;
    /// renaming one changes what downstream consumers receive.
    /// </summary>
    [EventMetadata("app_error")]
    internal class AppError
    {
        /// <summary>
        /// The constructor guarantees Details is never null, so code that adds notes before
        /// CreateAppError replaces the dictionary can write to it without a null check.
        /// </summary>
        public AppError()
        {
            // CreateAppError later overwrites this with the dictionary taken from the exception
            // info, so entries added here before that call are lost.
            Details = new Dictionary<string, object>();
        }

        /// <summary>
        /// Gets or sets the current time.
        /// </summary>
        /// <remarks>Yields the time when the event was raised.</remarks>
        [JsonConverter(typeof(UnixTimeConverter))]
        [JsonProperty("time")]
        public DateTimeOffset Time { get; set; }

        /// <summary>
        /// Gets or sets the version of the application that reported this error.
        /// </summary>
        /// <remarks>Yields the current application version.</remarks>
        [JsonConverter(typeof(ToStringConverter))]
        [JsonProperty("app_version")]
        public Version? AppVersion { get; set; }

        /// <summary>
        /// Gets or sets the version of the common language runtime executing within the application
        /// .NET Framework.
        /// </summary>
        /// <remarks>Yields the current common language runtime version.</remarks>
        [JsonProperty("fx_version")]
        [JsonConverter(typeof(ToStringConverter))]
        public Version? FrameworkVersion { get; set; }

        /// <summary>
        /// Gets or sets the path where the error was interpret from.
        /// </summary>
        /// <remarks>Yields the path when the event was raised.</remarks>
        [JsonProperty("path")]
        [JsonConverter(typeof(ToStringConverter))]
        public ExceptionPath? Path { get; set; }

        /// <summary>
        /// Gets or sets the method name where the error was detected.
        /// </summary>
        /// <remarks>Yields the name of the method with the caller information attached, if any; or
        /// a string representation of the <see cref="Path"/> otherwise.</remarks>
        [JsonProperty("origin")]
        public string? Origin { get; set; }

        /// <summary>
        /// Gets or sets the hash of the origin string.
        /// </summary>
        /// <remarks>Yields the HashCode of <see cref="Origin"/>.</remarks>
        [JsonProperty("origin_hash")]
        public int OriginHash { get; set; }

        /// <summary>
        /// Gets or sets the type of thrown this error instance.
        /// </summary>
        /// <remarks>Yields the full type name of the exception instance object.</remarks>
        [JsonProperty("type")]
        public string? ExceptionTypeName { get; set; }

        /// <summary>
        /// Gets the error message.
        /// </summary>
        /// <remarks>Yields the message of the exception instance object.</remarks>
        [JsonProperty("message")]
        public string? Message { get; set; }

        /// <summary>
        /// Gets the optional string value.
        /// </summary>
        /// <remarks>Yields a string representation of this error instance.</remarks>
        [JsonProperty("string")]
        public string StringValue { get; set; }

        /// <summary>
        /// Gets the hash code value of the string representation of this object.
        /// </summary>
        /// <remarks>Yields the hash code value of <see cref="StringValue"/>.</remarks>
        [JsonProperty("string_hash")]
        public int StringHashValue { get; set; }

        /// <summary>
        /// Gets the error source.
        /// </summary>
        /// <remarks>Yields the origin of the exception.</remarks>
        [JsonProperty("source")]
        public string? Source { get; set; }

        /// <summary>
        /// Gets the error code.
        /// </summary>
        /// <remarks>Yields the value of <see cref="Exception"/> obtained by
        /// <see cref="Exception.HResult"/>.</remarks>
        [JsonProperty("code")]
        public int Code { get; set; }

        /// <summary>
        /// Gets the type of the exception that generated this error instance.
        /// </summary>
        /// <remarks>Yields the full type name of the cause of the exception.</remarks>
        [JsonProperty("base_type")]
        public string? BaseExceptionType { get; set; }

        /// <summary>
        /// Gets the error code of the inner object.
        /// </summary>
        /// <remarks>Yields the value of the cause of the current exception obtained by
        /// <see cref="Exception.InnerException"/> or <see cref="Exception"/> and
        /// <see cref="Exception.HResult"/>.</remarks>
        [JsonProperty("base_code")]
        public int BaseCode { get; set; }

        /// <summary>
        /// Gets the inner error message.
        /// </summary>
        /// <remarks>Yields the message of the cause of the current exception instance object
        /// obtained by <see cref="Exception.InnerException"/> or <see cref="Exception"/> and
        /// <see cref="Exception.Message"/>.</remarks>
        [JsonProperty("base_message")]
        public string? BaseMessage { get; set; }

        /// <summary>
        /// Gets the inner error stack trace.
        /// </summary>
        /// <remarks>Yields the stack trace of the cause of the current exception instance object
        /// obtained by <see cref="Exception.InnerException"/> or <see cref="Exception"/> and
        /// <see cref="Exception.StackTrace"/>.</remarks>
        [JsonProperty("base_string")]
        public string? BaseToString { get; set; }

        /// <summary>
        /// Gets the hash value of <see cref="BaseToString"/>.
        /// </summary>
        /// <remarks>Yields the hash code value of the stack trace of the cause of the current
        /// exception instance object obtained by <see cref="Exception.InnerException"/> or
        /// <see cref="Exception"/> and <see cref="Exception.StackTrace"/>.</remarks>
        [JsonProperty("base_string_hash")]
        public int BaseToStringHash { get; set; }

        /// <summary>
        /// Gets the custom information object.
        /// </summary>
        /// <remarks>Yields a key-value dictionary with notable information about the exception and
        /// the environment where the exception was raised.</remarks>
        [JsonProperty("notes")]
        public Dictionary<string, object> Details { get; set; }
    }
}
