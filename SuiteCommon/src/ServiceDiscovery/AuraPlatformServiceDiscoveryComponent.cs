/*
 * Registers the Aura platform discoverer and resolver as singletons, so the whole container shares
 * one resolver and its single config holder.
 */
using Foundation.Composition;
using Foundation.ServiceDiscovery.Configuration;
using Suite.Common.ServiceDiscovery.AuraPlatform;

namespace Suite.Common.ServiceDiscovery;

public class AuraPlatformServiceDiscoveryComponent : ICompositionComponent
{
    public void Register( ICompositionRegistrar registrar ) {
        registrar.RegisterSingleton<IServiceConfigurationDiscoverer<AuraPlatformConfig>, AuraPlatformConfigDiscoverer>();
        registrar.RegisterSingleton<IAuraPlatformResolver, AuraPlatformResolver>();
    }
}
