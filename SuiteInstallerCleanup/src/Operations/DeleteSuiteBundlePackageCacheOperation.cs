/*
 * Gives DeleteBundlePackageCacheOperationBase the name DaldaTroApp and the project Guid
 * Defs.UpgradeCode. The constructor only forwards its five services, so the removal work is done
 * by that base and those services.
 */
using System;
using Foundation.Annotations;
using Suite.Identity;
using Suite.Installer.Cleanup.Bundle;
using Suite.Installer.Cleanup.FileSystem;
using Suite.Installer.Cleanup.Reboot;
using System.IO.Abstractions;

namespace Suite.Installer.Cleanup.Operations
{
    internal sealed class DeleteSuiteBundlePackageCacheOperation : DeleteBundlePackageCacheOperationBase
    {
        public DeleteSuiteBundlePackageCacheOperation(
            IPathRemover pathRemover,
            IPathRemoveOnStartupScheduler removeScheduler,
            IRebootScheduler rebootScheduler,
            IBundlePackageDetector bundlePackageDetector,
            IFileSystem fileSystem)
            : base(pathRemover, removeScheduler, rebootScheduler, bundlePackageDetector, fileSystem)
        {
        }

        protected override string Name => "DaldaTroApp";

        protected override Guid ProjectId => Defs.UpgradeCode;
    }
}
