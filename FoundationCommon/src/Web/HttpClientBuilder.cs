using System.Net.Http;

namespace Foundation.Common.Web
{
    /// <summary>
    /// Builds the HTTP clients of the API classes, over a given message handler or the default one.
    /// </summary>
    public sealed class HttpClientBuilder
    {
        private readonly HttpMessageHandler? _messageHandler;

        public HttpClientBuilder()
        {
        }

        public HttpClientBuilder(HttpMessageHandler messageHandler)
        {
            _messageHandler = messageHandler;
        }

        /// <summary>
        /// The client owns the handler and disposes it with itself.
        /// </summary>
        public HttpClient Build()
        {
            return _messageHandler == null ? new HttpClient() : new HttpClient(_messageHandler, true);
        }
    }
}
