/*
 * Reports the installed version of the MSI package whose project id is Defs.AvDriverX64Id, using
 * the lookup shared by PackageInfoProviderBase.
 */
using System;
using Foundation.SystemInstallation.Msi;
using Suite.Identity;

namespace Calvotor.Aura.Manager.Update.PackageUpdater
{
    internal class DriverPackageInfoProvider : PackageInfoProviderBase, IDriverPackageInfoProvider
    {
        public DriverPackageInfoProvider(IMsiPackageDetector msiPackageDetector,
            IMsiPackageVersionResolver msiPackageVersionResolver)
            : base(msiPackageDetector, msiPackageVersionResolver)
        {
        }

        /// <summary>
        /// This is the only override; all detection and version logic lives in the base class.
        /// </summary>
        protected override Guid ProjectId => Defs.AvDriverX64Id;
    }
}
