/*
 * Registers the TLS protocol preset as a container-scope service, so the setting is applied when
 * the container initializes its services.
 */
using Foundation.Annotations;
using Foundation.Composition;

namespace Suite.Common.Web
{
    public class SuiteCommonWebComponent : ICompositionComponent
    {
        public void Register(ICompositionRegistrar registrar)
        {
            Check.NotNull(registrar, nameof(registrar));

            registrar.AppendContainerScopeService<HttpSecurityProtocolPresets>();
        }
    }
}
