/*
 * Deletes the cached installer files of an MSI package that a subclass picks by project GUID. Each
 * path in the package's cache list goes through the base RemovePath, so a file that cannot be
 * removed now is scheduled for removal at startup along with a reboot request. A package that is
 * not found is only logged under the subclass's Name.
 */
using System;
using System.Globalization;
using Foundation.Annotations;
using Foundation.SystemInstallation.Msi;
using NLog;
using Suite.Installer.Cleanup.FileSystem;
using Suite.Installer.Cleanup.Reboot;

namespace Suite.Installer.Cleanup.Operations;

internal abstract class DeleteMsiPackageCacheOperationBase : DeletePathOperationBase
{
    private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

    private readonly IMsiPackageDetector _msiPackageDetector;

    /// <summary>
    /// Display name used only in the not-found log message.
    /// </summary>
    protected abstract String Name { get; }
    
    protected abstract Guid ProjectId { get; }

    public DeleteMsiPackageCacheOperationBase(IPathRemover pathRemover, IPathRemoveOnStartupScheduler removeScheduler, IRebootScheduler rebootScheduler, IMsiPackageDetector msiPackageDetector) : base(pathRemover, removeScheduler, rebootScheduler)
    {
        Check.NotNull(msiPackageDetector, nameof(msiPackageDetector));

        _msiPackageDetector = msiPackageDetector;
    }

    protected override void ExecuteCore()
    {
        if (!_msiPackageDetector.TryGetMsiPackage(ProjectId, out MsiPackage package))
        {
            Logger.Info(CultureInfo.InvariantCulture, "Msi packages {0} not found", Name);
            return;
        }

        foreach (String path in package.PackageCachePath)
        {
            RemovePath(path);
        }
    }
}
