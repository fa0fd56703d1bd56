using System;

namespace Calvotor.PackageManager
{
    /// <summary>
    /// Installs the packages of one name; see <see cref="PackageInstaller"/>.
    /// </summary>
    public interface IPackageInstaller
    {
        bool ShouldStopFurtherUpdates { get; }

        bool ShouldInstall(Package package, Version installedVersion);
    }
}
