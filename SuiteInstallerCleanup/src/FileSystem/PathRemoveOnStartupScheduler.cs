using System.ComponentModel;
using System.IO.Abstractions;
using System.Runtime.InteropServices;
using Foundation.Annotations;
using Foundation.SystemInstallation.Executor;
using NLog;
using Suite.Installer.Cleanup.Interop;

namespace Suite.Installer.Cleanup.FileSystem
{
    /// <summary>
    /// Marks the path for deletion at the next boot (MoveFileEx with DelayUntilReboot). A folder's
    /// contents are marked before the folder, because at boot a folder goes only once it is empty.
    /// </summary>
    internal sealed class PathRemoveOnStartupScheduler : IPathRemoveOnStartupScheduler
    {
        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

        private readonly IFileSystem _fileSystem;
        private readonly ISystemChangesExecutor _systemChangesExecutor;

        public PathRemoveOnStartupScheduler(IFileSystem fileSystem, ISystemChangesExecutor systemChangesExecutor)
        {
            Check.NotNull(fileSystem, nameof(fileSystem));
            Check.NotNull(systemChangesExecutor, nameof(systemChangesExecutor));

            _fileSystem = fileSystem;
            _systemChangesExecutor = systemChangesExecutor;
        }

        public void ScheduleRemove(string path)
        {
            // Depth first: for A\b.txt, b.txt is scheduled before A, so A is already empty when
            // its turn comes at boot.
            if (_fileSystem.Directory.Exists(path))
            {
                foreach (var entry in _fileSystem.Directory.EnumerateFileSystemEntries(path))
                {
                    ScheduleRemove(entry);
                }
            }

            Logger.Info("Scheduling removal of {0} on restart", path);
            // This goes through the executor, so nothing is scheduled while system changes are
            // disabled. A failed MoveFileEx throws with its Win32 error code.
            _systemChangesExecutor.Execute(() =>
            {
                // A null destination with DelayUntilReboot asks Windows to delete the path at
                // restart instead of moving it.
                if (!NativeMethods.MoveFileEx(path, null, NativeMethods.MoveFileFlags.DelayUntilReboot))
                {
                    throw new Win32Exception(Marshal.GetLastWin32Error());
                }
            });
        }
    }
}
