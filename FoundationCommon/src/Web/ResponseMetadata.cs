using System;
using System.Collections.Generic;
using System.Net;

namespace Foundation.Common.Web
{
    /// <summary>
    /// What is known of one HTTP exchange: where it went, how it ended and how long it took.
    /// </summary>
    public sealed class ResponseMetadata
    {
        public Uri? RequestUri { get; set; }

        /// <summary>
        /// Null when no response arrived.
        /// </summary>
        public HttpStatusCode? StatusCode { get; set; }

        public TimeSpan Duration { get; set; }

        /// <summary>
        /// Further values a backend reported (request or session ids); a writable dictionary
        /// underneath.
        /// </summary>
        public IReadOnlyDictionary<string, object> Properties { get; } = new Dictionary<string, object>();
    }
}
