using System;
using System.Net.Http.Headers;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

namespace Foundation.Common.Web
{
    /// <summary>
    /// How an <see cref="HttpChannel"/> sends its requests; an unset value keeps the HTTP stack's
    /// default.
    /// </summary>
    public sealed class ChannelParameters
    {
        /// <summary>
        /// Time allowed for one request, from sending to the end of the response body.
        /// </summary>
        public TimeSpan? Timeout { get; set; }

        /// <summary>
        /// Largest response body, in bytes, the channel buffers.
        /// </summary>
        public int? MaxPayloadSize { get; set; }

        /// <summary>
        /// Sent as the Accept header of every request.
        /// </summary>
        public MediaTypeWithQualityHeaderValue? AcceptedMediaType { get; set; }

        /// <summary>
        /// How long an idle connection is kept open for reuse.
        /// </summary>
        public TimeSpan? MaxIdleTime { get; set; }

        /// <summary>
        /// Decides whether the server certificate is accepted; the system's check when unset.
        /// </summary>
        public Func<X509Certificate, X509Chain, SslPolicyErrors, bool>? CertificateValidator { get; set; }

        /// <summary>
        /// Sent as the Authorization header of every request.
        /// </summary>
        public AuthenticationHeaderValue? AuthorizationHeader { get; set; }
    }
}
