using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Calvotor.PackageManager
{
    /// <summary>
    /// The installed version of each package, by package name.
    /// </summary>
    public interface IInstalledPackagesProvider
    {
        /// <summary>
        /// False when the package is not installed.
        /// </summary>
        bool TryGetInstalledPackageVersion(string package, [MaybeNullWhen(false)] out Version version);

        void SetInstalledPackageVersion(string package, Version version);

        IDictionary<string, Version> GetInstalledPackages();
    }
}
