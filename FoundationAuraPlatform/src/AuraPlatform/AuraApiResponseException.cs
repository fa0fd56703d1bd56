/*
 * Exception holding the HTTP status code of an Aura API reply next to the server's message, which
 * it exposes through StatusCode.
 */
using System;
using System.Net;
using System.Runtime.Serialization;

namespace Foundation.AuraPlatform
{
    [Serializable]
    public class AuraApiResponseException : AuraApiException
    {
        private readonly HttpStatusCode _statusCode;

        protected AuraApiResponseException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        /// <summary>
        /// The message is the server's own text, so callers can match it.
        /// </summary>
        public AuraApiResponseException(HttpStatusCode statusCode, string message)
            : base(message)
        {
            // The status is kept only in this field; the base Message stays exactly as given.
            _statusCode = statusCode;
        }

        public HttpStatusCode StatusCode
        {
            get
            {
                return _statusCode;
            }
        }

        /// <summary>
        /// Puts the numeric status code before the text, e.g. NotFound with "gone" becomes
        /// "[Status: 404] - gone".
        /// </summary>
        private static string ComposeMessage(HttpStatusCode statusCode, string message)
        {
            return string.Format(
                "[Status: {0}] - {1}",
                (int)statusCode,
                message);
        }
    }
}
