using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO.Abstractions;

using Foundation.Annotations;
using Suite.Installer.Cleanup.Bundle;
using Suite.Installer.Cleanup.FileSystem;
using Suite.Installer.Cleanup.Reboot;

using NLog;

namespace Suite.Installer.Cleanup.Operations
{
    /// <summary>
    /// Deletes the package cache folders of every bundle registered for ProjectId.
    /// </summary>
    internal abstract class DeleteBundlePackageCacheOperationBase : DeletePathOperationBase
    {
        protected abstract string Name { get; }

        #region Fields

        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

        private readonly IBundlePackageDetector _bundlePackageDetector;
        private readonly IFileSystem _fileSystem;

        #endregion

        #region  Constructors and destructors

        public DeleteBundlePackageCacheOperationBase(IPathRemover pathRemover, IPathRemoveOnStartupScheduler removeScheduler, IRebootScheduler rebootScheduler, IBundlePackageDetector bundlePackageDetector, IFileSystem fileSystem)
            : base(pathRemover, removeScheduler, rebootScheduler)
        {
            Check.NotNull(bundlePackageDetector, nameof(bundlePackageDetector));
            Check.NotNull(fileSystem, nameof(fileSystem));

            _bundlePackageDetector = bundlePackageDetector;
            _fileSystem = fileSystem;
        }

        #endregion

        #region Overridden Methods

        protected abstract Guid ProjectId { get; }

        protected override void ExecuteCore()
        {
            if (!_bundlePackageDetector.TryGetBundlePackage(ProjectId, out IList<BundlePackage> bundles))
            {
                Logger.Info(CultureInfo.InvariantCulture, "Bundle packages {0} not found", Name);
                return;
            }

            foreach (var bundle in bundles)
            {
                DeleteBundle(bundle);
            }
        }

        #endregion

        #region Private Methods

        private void DeleteBundle(BundlePackage bundle)
        {
            // Only null is skipped; an empty path still reaches the FileInfo lookup.
            if (bundle.PackageCachePath == null)
            {
                Logger.Warn("Package cache path is empty");
                return;
            }

            // The whole folder holding the cached bundle is removed, not only the cached file
            // itself.
            var directoryPath = _fileSystem.FileInfo.FromFileName(bundle.PackageCachePath).DirectoryName;
            RemovePath(directoryPath);
        }

        #endregion
    }
}
