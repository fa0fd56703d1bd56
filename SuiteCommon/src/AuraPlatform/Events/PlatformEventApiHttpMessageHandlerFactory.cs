/*
 * Builds HTTP message handlers for the platform event API. It passes the response consumer and the
 * tracking service to HttpMessageHandlerFactoryBase, and it supplies that base class with the
 * fixed event source name "EVENT_SOURCE".
 */
using Foundation.Tracking.AuraPlatform.Abstraction;
using Foundation.Tracking.Web;
using Suite.Common.Web;

namespace Suite.Common.AuraPlatform.Events
{
    internal sealed class PlatformEventApiHttpMessageHandlerFactory : HttpMessageHandlerFactoryBase, IPlatformEventApiHttpMessageHandlerFactory
    {
        private readonly string _eventSource;

        public PlatformEventApiHttpMessageHandlerFactory(IHttpResponseConsumer httpResponseConsumer, IHttpMessageTrackingService trackingService) : base(httpResponseConsumer, trackingService)
        {
            _eventSource = "EVENT_SOURCE";
        }

        /// <summary>
        /// The value is set once in the constructor and never reassigned, so every read returns the
        /// same string.
        /// </summary>
        protected override string EventSource => _eventSource;
    }
}
