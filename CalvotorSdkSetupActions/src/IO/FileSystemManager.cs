/*
 * Wraps file and folder copying, moving and removal for the setup actions, logging each step. Copy
 * and move go straight through the IFileSystem abstraction, while folder deletion is handed to
 * ILongPathHelper. When a delete fails with an I/O or access error, the processes holding the path
 * are logged through IRestartManagerLogger first. Then, if the caller allows it, the path is
 * queued for deletion at the next reboot through MoveFileEx and the method returns false instead
 * of throwing.
 */
using Calvotor.Sdk.Setup.Actions.Interop;
using System;
using System.ComponentModel;
using System.IO;
using System.IO.Abstractions;
using System.Runtime.InteropServices;

namespace Calvotor.Sdk.Setup.Actions.IO
{
    internal class FileSystemManager : IFileSystemManager
    {
        private readonly ILogger _logger;
        private readonly IRestartManagerLogger _restartManagerLogger;
        private readonly IFileSystem _fileSystem;
        private readonly ILongPathHelper _longPathHelper;

        public FileSystemManager(ILogger logger, IRestartManagerLogger restartManagerLogger, IFileSystem fileSystem, ILongPathHelper longPathHelper)
        {
            _logger = logger;
            _restartManagerLogger = restartManagerLogger;
            _fileSystem = fileSystem;
            _longPathHelper = longPathHelper;
        }

        public void CopyFile(string source, string destination, bool overwrite)
        {
            _logger.Log("Copying file from {0} to {1} ...", source, destination);
            _fileSystem.File.Copy(source, destination, overwrite);
        }

        public void MoveFile(string source, string destination, bool overwrite)
        {
            _logger.Log("Moving file from {0} to {1} ...", source, destination);
            // File.Move refuses an existing destination, so overwriting is done by deleting it
            // first; with overwrite false, an existing destination makes the move throw.
            if (overwrite && _fileSystem.File.Exists(destination))
            {
                _fileSystem.File.Delete(destination);
            }

            _fileSystem.File.Move(source, destination);
        }

        public bool DeleteFile(string path, bool scheduleAfterRebootOnError)
        {
            _logger.Log("Removing file {0} ...", path);
            try
            {
                _fileSystem.File.Delete(path);
            }
            catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
            {
                // Lockers are logged before the rethrow decision, so the log explains the failure
                // in both outcomes.
                _restartManagerLogger.LogWhoIsLockingFile(path);

                if (!scheduleAfterRebootOnError)
                {
                    throw;
                }

                _logger.Log("File {0} was not removed since it's busy. Scheduling removal upon restart ...", path);
                // If scheduling itself fails, the Win32Exception from
                // ScheduleRemovePathAfterReboot escapes instead of false being returned.
                ScheduleRemovePathAfterReboot(path);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns false when the folder could not be removed and, with ignoreException, its removal
        /// has been scheduled for reboot. Without ignoreException the error throws.
        /// </summary>
        public bool DeleteFolder(string path, bool ignoreException)
        {
            _logger.Log("Removing folder {0} ...", path);
            try
            {
                _longPathHelper.DeleteFolder(path);
            }
            catch (Exception ex) when (ex is IOException or UnauthorizedAccessException or AggregateException)
            {
                // AggregateException is caught because LongPathHelper.DeleteFolder gathers every
                // per-entry failure and throws them together after the walk.
                _restartManagerLogger.LogWhoIsLockingFolder(path);

                if (!ignoreException)
                {
                    throw;
                }

                _logger.Log("Folder {0} was not removed since it's busy. Scheduling removal upon restart ...", path);
                ScheduleRemoveFolderAfterReboot(path);
                return false;
            }

            return true;
        }

        private void ScheduleRemovePathAfterReboot(string path)
        {
            // A null destination with DelayUntilReboot asks Windows to delete the path at the next
            // restart instead of moving it.
            if (!NativeMethods.MoveFileEx(path, null, NativeMethods.MoveFileFlags.DelayUntilReboot))
            {
                var win32Error = Marshal.GetLastWin32Error();
                _logger.Log("Failed to schedule path removal upon restart. Error: {0}. Path: {1}", win32Error, path);
                throw new Win32Exception(win32Error);
            }

            _logger.Log("Scheduled removal upon restart. Path {0}", path);
        }

        private void ScheduleRemoveFolderAfterReboot(string path)
        {
            // Contents are registered before the folder itself, files first and then each
            // subfolder depth-first, so at reboot the folder comes after everything it holds; a
            // directory can only be removed once it is empty.
            foreach (var file in _fileSystem.Directory.EnumerateFiles(path))
            {
                ScheduleRemovePathAfterReboot(file);
            }

            foreach (var folder in _fileSystem.Directory.EnumerateDirectories(path))
            {
                ScheduleRemoveFolderAfterReboot(folder);
            }

            ScheduleRemovePathAfterReboot(path);
        }
    }
}
