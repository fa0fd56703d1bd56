using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using Foundation.Annotations;
using Newtonsoft.Json;

namespace Foundation.Common.Web
{
    /// <summary>
    /// Builds an <see cref="HttpRequestMessage"/> step by step: headers first, then the content.
    /// </summary>
    public sealed class HttpRequestMessageBuilder
    {
        private readonly HttpMethod _method;
        private readonly Uri _uri;
        private readonly List<KeyValuePair<string, string>> _headers = new List<KeyValuePair<string, string>>();
        private HttpContent? _content;

        public HttpRequestMessageBuilder(HttpMethod method, Uri uri)
        {
            _method = Check.NotNull(method, nameof(method));
            _uri = Check.NotNull(uri, nameof(uri));
        }

        /// <summary>
        /// Adds the header that carries the caller's credential, such as an API key or a token.
        /// </summary>
        public HttpRequestMessageBuilder WithAuthorizationHeader(string name, string value)
        {
            Check.NotEmpty(name, nameof(name));

            _headers.Add(new KeyValuePair<string, string>(name, value));
            return this;
        }

        public HttpRequestMessageBuilder WithCustomHeader(string name, string value)
        {
            Check.NotEmpty(name, nameof(name));

            _headers.Add(new KeyValuePair<string, string>(name, value));
            return this;
        }

        /// <summary>
        /// Sends the text as UTF-8 JSON.
        /// </summary>
        public HttpRequestMessageBuilder WithJsonContent(string json)
        {
            Check.NotNull(json, nameof(json));

            _content = new StringContent(json, Encoding.UTF8, "application/json");
            return this;
        }

        /// <summary>
        /// Sends the object serialized as UTF-8 JSON.
        /// </summary>
        public HttpRequestMessageBuilder WithJsonContent(object value)
        {
            return WithJsonContent(JsonConvert.SerializeObject(value));
        }

        public HttpRequestMessage Build()
        {
            var message = new HttpRequestMessage(_method, _uri) { Content = _content };
            foreach (var header in _headers)
            {
                message.Headers.TryAddWithoutValidation(header.Key, header.Value);
            }

            return message;
        }
    }
}
