using Foundation.Annotations;
using Foundation.Composition;

namespace Calvotor.PackageManager
{
    /// <summary>
    /// Registers the package manager and the list and installed-version providers it works with;
    /// the package installers and the list address come from the components that use it.
    /// </summary>
    public sealed class AvPackageManagerComponent : ICompositionComponent
    {
        public void Register(ICompositionRegistrar registrar)
        {
            Check.NotNull(registrar, nameof(registrar));

            registrar.RegisterSingleton<IPackageManager, PackageManagerImpl>();
            registrar.RegisterSingleton<IPackageListProvider, PackageListProvider>();
            registrar.RegisterSingleton<IInstalledPackagesProvider, InstalledPackagesListProvider>();
        }
    }
}
