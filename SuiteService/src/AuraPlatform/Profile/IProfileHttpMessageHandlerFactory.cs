using Foundation.Common.Web;

namespace Suite.Service.AuraPlatform.Profile;

/// <summary>
/// Creates the HTTP message handlers of the profile API's requests.
/// </summary>
internal interface IProfileHttpMessageHandlerFactory : IHttpMessageHandlerFactory
{
}
