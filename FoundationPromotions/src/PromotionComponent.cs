using Foundation.Annotations;
using Foundation.Composition;
using Foundation.Promotions.Configuration;
using Foundation.Promotions.Configuration.ServiceDiscovery.Update;
using Foundation.ServiceDiscovery.Configuration;

namespace Foundation.Promotions
{
    /// <summary>
    /// Registers the update wall: its discovered section, the localized content built from it, and
    /// the configuration the client reads.
    /// </summary>
    public sealed class PromotionComponent : ICompositionComponent
    {
        public void Register(ICompositionRegistrar registrar)
        {
            Check.NotNull(registrar, nameof(registrar));

            registrar.RegisterSingleton<IServiceConfigurationDiscoverer<Configuration.ServiceDiscovery.Update.UpdateWall[]>, UpdateWallDiscoverer>();
            registrar.RegisterSingleton<IPromotionContentConfiguration, PromotionContentConfiguration>();
            registrar.RegisterSingleton<IUpdateWallConfiguration, UpdateWallConfiguration>();
        }
    }
}
