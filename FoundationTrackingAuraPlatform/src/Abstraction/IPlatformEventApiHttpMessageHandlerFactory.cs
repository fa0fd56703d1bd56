using Foundation.Common.Web;

namespace Foundation.Tracking.AuraPlatform.Abstraction
{
    /// <summary>
    /// Makes the message handlers of the platform event API's HTTP client.
    /// </summary>
    public interface IPlatformEventApiHttpMessageHandlerFactory : IHttpMessageHandlerFactory
    {
    }
}
