/*
 * Records each HTTP request and its outcome with the tracking service under a fixed event source.
 * A request event is created before sending and is then completed as a response on a success
 * status or as an error otherwise.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Tracking.Web;

namespace Suite.Common.Web
{
    internal sealed class TrackableHttpMessageHandler : WebRequestHandler
    {
        private readonly string eventSource;
        private readonly IHttpMessageTrackingService trackingService;

        public TrackableHttpMessageHandler(string eventSource, IHttpMessageTrackingService trackingService)
        {
            this.eventSource = Check.NotNull(eventSource, nameof(eventSource));
            this.trackingService = Check.NotNull(trackingService, nameof(trackingService));
        }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request,
            CancellationToken cancellationToken)
        {
            Check.NotNull(request, nameof(request));

            // The event is created before sending so the response or error calls below can refer
            // to it.
            HttpRequestEvent requestEvent = trackingService.TrackHttpRequest(eventSource, request.RequestUri);

            try
            {
                var response = await base.SendAsync(request, cancellationToken).ConfigureAwait(false);

                // A non-success status is reported as an error text built from the code and
                // reason, for example 404 with "Not Found" gives "404 (Not Found)".
                if (response.IsSuccessStatusCode)
                    trackingService.TrackHttpResponse(requestEvent);
                else
                    trackingService.TrackHttpError(requestEvent,
                        $"{(int)response.StatusCode} ({response.ReasonPhrase})");

                return response;
            }
            catch (HttpRequestException httpRequestException)
            {
                // Only HttpRequestException is tracked here; the innermost exception's message is
                // recorded, and the rethrow keeps the original stack. Other exceptions, such as
                // cancellation, leave the event with no response or error.
                trackingService.TrackHttpError(requestEvent, httpRequestException.GetBaseException().Message);
                throw;
            }
        }
    }
}
