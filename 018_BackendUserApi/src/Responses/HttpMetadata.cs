using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;

namespace Backend.UserApi.Responses
{
    /// <summary>
    /// Http response metadata.
    /// </summary>
    [Serializable]
    public class HttpMetadata
    {
        /// <summary>
        /// Gets properties.
        /// </summary>
        public Dictionary<string,string> Properties { get; internal set; }

        /// <summary>
        /// Gets or sets status code.
        /// </summary>
        public HttpStatusCode? StatusCode { get; set; }

        /// <summary>
        /// Gets or sets socket code, non null just in scenarios of socket errors.
        /// </summary>
        public SocketError? SocketCode { get; set; }

        /// <summary>
        /// Gets or sets request id for tracing.
        /// </summary>
        public string RequestId { get; set; }

        /// <summary>
        /// Gets or sets Url.
        /// </summary>
        public System.Uri RequestUri { get; set; }

        /// <summary>
        /// Gets or sets duration of the call.
        /// </summary>
        public System.TimeSpan Duration { get; set; }

        /// <summary>
        /// Gets or sets raw error.
        /// </summary>
        public string RawError { get; set; }

        /// <summary>
        /// Default Constructor.
        /// </summary>
        public HttpMetadata()
        {
            // Created here so callers can add entries without a null check. A serializer that
            // skips constructors leaves it null.
            Properties = new Dictionary<string, string>();
        }
    }
}
