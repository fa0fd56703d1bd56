using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Common.Web;

namespace Foundation.Tracking.Web
{
    /// <summary>
    /// Makes message handlers that track each request, its response or its failure under
    /// <see cref="EventSource"/>, and hand every response to the response consumer.
    /// </summary>
    public abstract class HttpMessageHandlerFactoryBase : IHttpMessageHandlerFactory
    {
        private readonly IHttpResponseConsumer _httpResponseConsumer;
        private readonly IHttpMessageTrackingService _trackingService;

        protected HttpMessageHandlerFactoryBase(IHttpResponseConsumer httpResponseConsumer, IHttpMessageTrackingService trackingService)
        {
            _httpResponseConsumer = Check.NotNull(httpResponseConsumer, nameof(httpResponseConsumer));
            _trackingService = Check.NotNull(trackingService, nameof(trackingService));
        }

        /// <summary>
        /// The source the tracked requests are reported under.
        /// </summary>
        protected abstract string EventSource { get; }

        public HttpMessageHandler Create(Type consumerType)
        {
            Check.NotNull(consumerType, nameof(consumerType));

            // Every call builds a new handler chain. Disposing the handler also disposes its inner
            // HttpClientHandler.
            return new TrackingHandler(this, new HttpClientHandler());
        }

        private sealed class TrackingHandler : DelegatingHandler
        {
            private readonly HttpMessageHandlerFactoryBase _factory;

            public TrackingHandler(HttpMessageHandlerFactoryBase factory, HttpMessageHandler innerHandler)
                : base(innerHandler)
            {
                _factory = factory;
            }

            protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                // The request is tracked before it is sent. The returned event is the handle that
                // later ties the response or the error to it.
                var requestEvent = _factory._trackingService.TrackHttpRequest(_factory.EventSource, request.RequestUri);

                HttpResponseMessage response;
                try
                {
                    response = await base.SendAsync(request, cancellationToken).ConfigureAwait(false);
                }
                catch (Exception ex) when (ex is HttpRequestException || ex is OperationCanceledException)
                {
                    // Only HTTP and cancellation failures are tracked. Other exceptions pass
                    // through with no error event, and either kind is rethrown unchanged.
                    _factory._trackingService.TrackHttpError(requestEvent, ex.Message);
                    throw;
                }

                // Any response is tracked here, whatever its status code, before the consumer sees
                // it.
                _factory._trackingService.TrackHttpResponse(requestEvent);
                _factory._httpResponseConsumer.Consume(response);
                return response;
            }
        }
    }
}
