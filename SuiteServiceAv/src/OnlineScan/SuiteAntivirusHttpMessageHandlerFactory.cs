/*
 * Produces the HTTP message handlers used by the antivirus API. All handler construction is
 * inherited from the shared base factory, which receives the response consumer and tracking
 * service. The only specialization is the event source value the base reads.
 */
using Foundation.AuraPlatform.Antivirus;
using Foundation.Tracking.Web;
using Suite.Common;
using Suite.Common.Web;

namespace Suite.Service.Av.OnlineScan
{
    internal sealed class SuiteAntivirusHttpMessageHandlerFactory : HttpMessageHandlerFactoryBase, IAntivirusHttpMessageHandlerFactory
    {
        private readonly string _eventSource;

        public SuiteAntivirusHttpMessageHandlerFactory(IHttpResponseConsumer httpResponseConsumer, IHttpMessageTrackingService trackingService) : base(httpResponseConsumer, trackingService)
        {
            // The antivirus event source is read once from resources at construction, and the
            // overridden property returns that stored value.
            _eventSource = Resources.EventSources.Antivirus;
        }

        protected override string EventSource => _eventSource;
    }
}
