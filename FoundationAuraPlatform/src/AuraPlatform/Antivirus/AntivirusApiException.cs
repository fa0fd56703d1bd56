/*
 * Defines the exceptions raised by the antivirus API. The base type derives from AuraApiException,
 * so callers can catch antivirus failures together with other Aura API errors. The response
 * variant also keeps the HTTP status code and puts that code, as a number, at the start of its
 * message. Both types carry the standard serialization constructor.
 */
using System;
using System.Net;
using System.Runtime.Serialization;

namespace Foundation.AuraPlatform.Antivirus
{
    /// <inheritdoc />
    [Serializable]
    public class AntivirusApiException : AuraApiException
    {
        /// <inheritdoc />
        public AntivirusApiException()
        {
        }

        /// <inheritdoc />
        public AntivirusApiException(string message)
            : base(message)
        {
        }

        /// <inheritdoc />
        public AntivirusApiException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <inheritdoc />
        protected AntivirusApiException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <inheritdoc />
    [Serializable]
    public class AntivirusApiResponseException : AntivirusApiException
    {
        private readonly HttpStatusCode _statusCode;

        /// <inheritdoc />
        protected AntivirusApiResponseException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        /// <inheritdoc />
        public AntivirusApiResponseException(HttpStatusCode statusCode, string message, Exception innerException)
            : base(FormatMessage(statusCode, message), innerException)
        {
            // The base class receives the already formatted message, and the raw code is kept here
            // for StatusCode.
            _statusCode = statusCode;
        }

        /// <inheritdoc />
        public HttpStatusCode StatusCode => _statusCode;

        /// <summary>
        /// For example, NotFound with "missing" gives "404 API response status error: missing".
        /// </summary>
        private static string FormatMessage(HttpStatusCode statusCode, string message)
            => $"{(int)statusCode} API response status error: {message}";
    }
}
