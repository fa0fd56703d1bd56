/*
 * Shared lookup for the package info providers. A subclass names an MSI project id. TryGetVersion
 * asks the detector for the installed package with that id, then asks the resolver for that
 * package's version.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Foundation.Annotations;
using Foundation.SystemInstallation.Msi;

namespace Calvotor.Aura.Manager.Update.PackageUpdater
{
    internal abstract class PackageInfoProviderBase : IPackageInfoProvider
    {
        private readonly IMsiPackageDetector msiPackageDetector;
        private readonly IMsiPackageVersionResolver msiPackageVersionResolver;

        protected abstract Guid ProjectId { get; }

        protected PackageInfoProviderBase(IMsiPackageDetector msiPackageDetector,
            IMsiPackageVersionResolver msiPackageVersionResolver)
        {
            Check.NotNull(msiPackageDetector, nameof(msiPackageDetector));
            Check.NotNull(msiPackageVersionResolver, nameof(msiPackageVersionResolver));
            this.msiPackageDetector = msiPackageDetector;
            this.msiPackageVersionResolver = msiPackageVersionResolver;
        }

        public bool TryGetVersion([MaybeNullWhen(false)] out Version version)
        {
            // && short-circuits, so the resolver is consulted only for a package that was found.
            if (msiPackageDetector.TryGetMsiPackage(ProjectId, out var msiPackage)
                && msiPackageVersionResolver.TryGetVersion(msiPackage, out version))
            {
                return true;
            }

            // Reached when either step fails; the out value is reset so a failed call never hands
            // back a partial result.
            version = null;
            return false;
        }
    }
}
