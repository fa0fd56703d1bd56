/*
 * On container initialization sets the process-wide security protocol to TLS 1.2 only, which
 * applies to connections made afterwards.
 */
using System.Net;
using Foundation.Composition;

namespace Suite.Common.Web
{
    internal sealed class HttpSecurityProtocolPresets : IContainerScopeService
    {
        public void Initialize()
        {
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
        }
    }
}
