/*
 * Returns V1 as the API version for every section key, ignoring the key it is given.
 */
using System.ComponentModel;

namespace Foundation.ServiceDiscovery.Internal.Web
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    internal sealed class DefaultServiceDiscoveryApiVersionProvider : IServiceDiscoveryApiVersionProvider
    {
        public ServiceDiscoveryApiVersion GetApiVersion(SectionKey sectionKey) => ServiceDiscoveryApiVersion.V1;
    }
}
