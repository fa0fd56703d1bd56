using System.Globalization;
using System.IO;
using System.Linq;

using NLog;

using Suite.Installer.Cleanup.FileSystem;
using Suite.Installer.Cleanup.Reboot;

namespace Suite.Installer.Cleanup.Operations
{
    /// <summary>
    /// Deletes the decoy trap files and folders placed at the root of every fixed drive.
    /// </summary>
    internal sealed class DeleteAvAuraRansomwareTrapsOperation : DeletePathOperationBase
    {
        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

        #region Constructors and destructors

        public DeleteAvAuraRansomwareTrapsOperation(IPathRemover pathRemover, IPathRemoveOnStartupScheduler removeScheduler, IRebootScheduler rebootScheduler)
            : base(pathRemover, removeScheduler, rebootScheduler)
        {
        }

        #endregion

        #region Overridden Methods

        protected override void ExecuteCore()
        {
            // Only fixed drives are scanned, so removable and network drives keep any traps left
            // on them.
            var drives = DriveInfo.GetDrives().Where(p => p.DriveType == DriveType.Fixed);
            Logger.Info(CultureInfo.InvariantCulture, "Found drives: {0}", string.Join(" ", drives.Select(p => p.Name)));
            foreach (var drive in drives)
            {
                Logger.Info(CultureInfo.InvariantCulture, "Removing traps on drive {0} ...", drive.Name);

                RemovePath(Path.Combine(drive.Name, "!-"));
                RemovePath(Path.Combine(drive.Name, "~!-"));
                RemovePath(Path.Combine(drive.Name, "!-SCPGT01.DOC"));
                RemovePath(Path.Combine(drive.Name, "!-SCPGT02.XLSX"));
                RemovePath(Path.Combine(drive.Name, "!-SCPGT03.JPEG"));
                RemovePath(Path.Combine(drive.Name, "!-SCPGT04.PDF"));
            }
        }

        #endregion
    }
}
