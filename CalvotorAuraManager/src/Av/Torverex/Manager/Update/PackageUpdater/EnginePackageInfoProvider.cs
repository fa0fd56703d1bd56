/*
 * Reports the installed version of the MSI package whose project id is Defs.AvEngineX64Id;
 * InstalledPackagesProvider uses it as the core package's version.
 */
using System;
using Foundation.SystemInstallation.Msi;
using Suite.Identity;

namespace Calvotor.Aura.Manager.Update.PackageUpdater
{
    internal class EnginePackageInfoProvider : PackageInfoProviderBase, IEnginePackageInfoProvider
    {
        public EnginePackageInfoProvider(IMsiPackageDetector msiPackageDetector,
            IMsiPackageVersionResolver msiPackageVersionResolver)
            : base(msiPackageDetector, msiPackageVersionResolver)
        {
        }

        /// <summary>
        /// This is the only override; all lookup logic lives in the base class.
        /// </summary>
        protected override Guid ProjectId => Defs.AvEngineX64Id;
    }
}
