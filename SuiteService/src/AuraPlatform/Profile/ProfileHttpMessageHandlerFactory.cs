/*
 * Configures the shared HTTP message handler factory base with a response consumer and tracking
 * service, fixing the event source name its logging reports under.
 */
using Foundation.Tracking.Web;
using Suite.Common;
using Suite.Common.Web;

namespace Suite.Service.AuraPlatform.Profile;

internal sealed class ProfileHttpMessageHandlerFactory : HttpMessageHandlerFactoryBase, IProfileHttpMessageHandlerFactory {
  /// <summary>
  /// The event source for logging.
  /// </summary>
  private readonly string _eventSource;

  public ProfileHttpMessageHandlerFactory(IHttpResponseConsumer httpResponseConsumer, IHttpMessageTrackingService trackingService)
    : base(httpResponseConsumer, trackingService) {
    // Set once; the EventSource override returns this value on every read.
    _eventSource = "suite";
  }

  /// <inheritdoc />
  protected override string EventSource => _eventSource;
} // ProfileHttpMessageHandlerFactory
