/*
 * Registers the navigation services as singletons in the composition container: region leasing,
 * RegionManager under both IRegionManager and IRegionRegistrationEvents, and
 * RegionNavigationNotifications under its interface and its own type.
 */
using Foundation.Annotations;
using Foundation.Composition;

namespace Foundation.Sdk.Presentation.ViewModels.Navigation
{
    public sealed class NavigationComponent : ICompositionComponent
    {
        public void Register(ICompositionRegistrar registrar)
        {
            Check.NotNull(registrar, nameof(registrar));

            registrar.RegisterSingleton<IRegionLeasing, RegionLeasing>();
            registrar.RegisterSingleton<IRegionManager, IRegionRegistrationEvents, RegionManager>();
            registrar.RegisterSingleton<IRegionNavigationNotifications, RegionNavigationNotifications, RegionNavigationNotifications>();
        }
    }
}
