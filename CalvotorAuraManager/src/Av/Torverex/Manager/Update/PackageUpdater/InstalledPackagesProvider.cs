/*
 * Wraps another installed-packages provider and takes the core package's version from the
 * installed engine MSI instead. Lookups for the core package never reach the wrapped provider, and
 * writes for it are dropped. Every other package passes straight through. The full listing merges
 * the wrapped provider's entries, then overwrites the core entry.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Calvotor.PackageManager;
using Foundation.Annotations;

namespace Calvotor.Aura.Manager.Update.PackageUpdater
{
    internal sealed class InstalledPackagesProvider : IInstalledPackagesProvider
    {
        private readonly IInstalledPackagesProvider decoratee;
        private readonly IEnginePackageInfoProvider enginePackageInfoProvider;
        private IDictionary<string, Version> cachedVersions = new Dictionary<string, Version>(); 

        public InstalledPackagesProvider(IInstalledPackagesProvider decoratee, IEnginePackageInfoProvider enginePackageInfoProvider)
        {
            Check.NotNull(decoratee, nameof(decoratee));
            Check.NotNull(enginePackageInfoProvider, nameof(enginePackageInfoProvider));
            this.decoratee = decoratee;
            this.enginePackageInfoProvider = enginePackageInfoProvider;
        }

        /// <summary>
        /// For the core package this always returns true. When no engine MSI is found the version
        /// is 0.0, so callers see the core package as present but at the lowest version.
        /// </summary>
        public bool TryGetInstalledPackageVersion(string package, [MaybeNullWhen(false)] out Version version)
        {
            Check.NotEmpty(package, nameof(package));

            if (package == Calvotor.Aura.Agent.PackageInfo.CorePackageName)
            {
                if (!enginePackageInfoProvider.TryGetVersion(out version)) version = new Version(0, 0);
                return true;
            }
            return decoratee.TryGetInstalledPackageVersion(package, out version);
        }

        public void SetInstalledPackageVersion(string package, Version version)
        {
            Check.NotEmpty(package, nameof(package));

            // The core version comes only from the MSI, so recording it through the wrapped
            // provider is skipped.
            if (package == Calvotor.Aura.Agent.PackageInfo.CorePackageName) return;
            decoratee.SetInstalledPackageVersion(package, version);
        }

        public IDictionary<string, Version> GetInstalledPackages()
        {
            // ToDictionary throws if the same key appears in both sources.
            var packages = cachedVersions.Concat(decoratee.GetInstalledPackages()).ToDictionary(x => x.Key, x => x.Value);
            if (TryGetInstalledPackageVersion(Calvotor.Aura.Agent.PackageInfo.CorePackageName, out var engineVersion))
                packages[Calvotor.Aura.Agent.PackageInfo.CorePackageName] = engineVersion;
            return packages;
        }
    }
}
