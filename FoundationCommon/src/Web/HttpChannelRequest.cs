using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Foundation.Annotations;

namespace Foundation.Common.Web
{
    /// <summary>
    /// One request of an <see cref="HttpChannel"/>, sent by <see cref="Invoke"/>. Disposing it
    /// disposes its content.
    /// </summary>
    public sealed class HttpChannelRequest : IDisposable
    {
        private readonly HttpChannel _channel;
        private readonly HttpMethod _method;
        private readonly Uri _relativeUri;
        private readonly HttpContent? _content;
        private readonly List<KeyValuePair<string, string>> _headers = new List<KeyValuePair<string, string>>();
        private TimeSpan? _timeout;

        internal HttpChannelRequest(HttpChannel channel, HttpMethod method, Uri relativeUri, HttpContent? content, TimeSpan? timeout)
        {
            _channel = channel;
            _method = method;
            _relativeUri = relativeUri;
            _content = content;
            _timeout = timeout;
        }

        public HttpChannelRequest WithHeader(string name, string value)
        {
            Check.NotEmpty(name, nameof(name));

            _headers.Add(new KeyValuePair<string, string>(name, value));
            return this;
        }

        /// <summary>
        /// Lets this request run for at least <paramref name="timeout"/>; a longer channel timeout
        /// is kept.
        /// </summary>
        public HttpChannelRequest InflateTimeout(TimeSpan timeout)
        {
            if (_timeout.HasValue && _timeout.Value < timeout)
            {
                _timeout = timeout;
            }

            return this;
        }

        /// <summary>
        /// Sends the request to the channel's current base address and reads the whole response.
        /// </summary>
        /// <exception cref="HttpChannelException">No response came, or it did not come in time.</exception>
        public Task<HttpChannelResponse> Invoke(CancellationToken cancellationToken)
        {
            var uri = _relativeUri.IsAbsoluteUri ? _relativeUri : new Uri(_channel.BaseAddress, _relativeUri);
            var message = new HttpRequestMessage(_method, uri) { Content = _content };
            foreach (var header in _headers)
            {
                if (!message.Headers.TryAddWithoutValidation(header.Key, header.Value))
                {
                    _content?.Headers.TryAddWithoutValidation(header.Key, header.Value);
                }
            }

            return _channel.SendAsync(message, _timeout, cancellationToken);
        }

        public void Dispose()
        {
            _content?.Dispose();
        }
    }
}
