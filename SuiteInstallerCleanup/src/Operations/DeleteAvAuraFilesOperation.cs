using System;
using System.IO;

using Suite.Installer.Cleanup.FileSystem;
using Suite.Installer.Cleanup.Reboot;

namespace Suite.Installer.Cleanup.Operations
{
    /// <summary>
    /// Removes leftover product folders from the system drive root, common app data and Program
    /// Files.
    /// </summary>
    internal sealed class DeleteAvAuraFilesOperation : DeletePathOperationBase
    {
        #region  Constructors and destructors

        public DeleteAvAuraFilesOperation(IPathRemover pathRemover, IPathRemoveOnStartupScheduler removeScheduler, IRebootScheduler rebootScheduler)
            : base(pathRemover, removeScheduler, rebootScheduler)
        {
        }

        #endregion

        #region Overridden Methods

        protected override void ExecuteCore()
        {
            // The root is taken from the Windows folder, so this targets the system drive, not the
            // current drive.
            var rootDrive = Path.GetPathRoot(Environment.GetFolderPath(Environment.SpecialFolder.Windows));
            RemovePath(Path.Combine(rootDrive, "AuLiveUpdate"));

            var commonAppDataFolder = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            RemovePath(Path.Combine(commonAppDataFolder, "TelmeTo"));

            var programFilesFolder = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
            RemovePath(Path.Combine(programFilesFolder, "TelmeTo"));
        }

        #endregion
    }
}
