using Foundation.Common.Web;

namespace Foundation.AuraPlatform
{
    /// <summary>
    /// Creates the message handlers the platform's sign-in and billing clients send through.
    /// </summary>
    public interface IAuraPlatformHttpMessageHandlerFactory : IHttpMessageHandlerFactory
    {
    }
}
