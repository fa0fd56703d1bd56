using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Foundation.Common.Web
{
    /// <summary>
    /// The response of an <see cref="HttpChannelRequest"/>, its body already read.
    /// </summary>
    public sealed class HttpChannelResponse : IDisposable
    {
        private readonly HttpResponseMessage _message;

        internal HttpChannelResponse(HttpResponseMessage message, ResponseMetadata metadata)
        {
            _message = message;
            Metadata = metadata;
        }

        public ResponseMetadata Metadata { get; }

        public HttpStatusCode StatusCode => _message.StatusCode;

        public bool IsSuccessStatusCode => _message.IsSuccessStatusCode;

        /// <exception cref="HttpChannelException">The status code is not a success.</exception>
        public HttpChannelResponse EnsureSuccessStatusCode()
        {
            if (!_message.IsSuccessStatusCode)
            {
                throw new HttpChannelException(
                    $"The request to '{Metadata.RequestUri}' failed with status {(int)_message.StatusCode} ({_message.ReasonPhrase}).",
                    Metadata);
            }

            return this;
        }

        public Task<Stream> ReadAsStreamAsync(CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();
            return _message.Content.ReadAsStreamAsync();
        }

        public Task<string> ReadAsStringAsync()
        {
            return _message.Content.ReadAsStringAsync();
        }

        /// <summary>
        /// The body as JSON; null for an empty body.
        /// </summary>
        public async Task<JToken?> ReadAsJson()
        {
            var text = await _message.Content.ReadAsStringAsync().ConfigureAwait(false);
            return string.IsNullOrWhiteSpace(text) ? null : JToken.Parse(text);
        }

        /// <summary>
        /// The JSON body as <typeparamref name="T"/>; default for an empty body.
        /// </summary>
        public async Task<T> Deserialize<T>()
        {
            var text = await _message.Content.ReadAsStringAsync().ConfigureAwait(false);
            return string.IsNullOrWhiteSpace(text) ? default! : JsonConvert.DeserializeObject<T>(text)!;
        }

        public void Dispose()
        {
            _message.Dispose();
        }
    }
}
