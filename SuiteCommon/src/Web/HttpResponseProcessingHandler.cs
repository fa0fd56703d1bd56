/*
 * Passes each request down the handler pipeline, hands the response to the consumer, and returns
 * that same response to the caller. If the inner handler throws, the exception propagates and the
 * consumer is not called.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Tracking.Web;

namespace Suite.Common.Web
{
    internal class HttpResponseProcessingHandler : DelegatingHandler
    {
        private readonly IHttpResponseConsumer httpResponseConsumer;

        public HttpResponseProcessingHandler(IHttpResponseConsumer httpResponseConsumer)
        {
            this.httpResponseConsumer = Check.NotNull(httpResponseConsumer, nameof(httpResponseConsumer));
        }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request,
            CancellationToken cancellationToken)
        {
            // ConfigureAwait(false) lets the rest of the method run without the caller's
            // synchronization context.
            var response = await base.SendAsync(request, cancellationToken).ConfigureAwait(false);

            httpResponseConsumer.Consume(response);

            return response;
        }
    }
}
