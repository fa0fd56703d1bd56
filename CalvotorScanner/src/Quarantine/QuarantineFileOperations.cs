/*
 * Moves files into a quarantine location, deletes quarantined files and moves them back, all
 * through the injected IFileSystem, turning the access and I/O exceptions it catches into result
 * values instead of throwing. Adding and reverting both create the target's folder first with
 * EnsureBaseDir and then move the file. Adding retries general IOExceptions up to five times with
 * a short pause between attempts. Removing clears the read-only flag before deleting. Calls share
 * no state beyond the logger and file system set in the constructor.
 */
using System;
using System.IO;
using System.IO.Abstractions;
using System.Threading;
using Calvotor.Scanner.Quarantine;
using Foundation.Annotations;
using Microsoft.Extensions.Logging;

namespace Calvotor.Scanner.Quarantine
{
    internal class QuarantineFileOperations : IQuarantineFileOperations
    {
        private readonly ILogger _logger;

        private readonly IFileSystem _fileSystem;

        public QuarantineFileOperations(ILogger<QuarantineFileOperations> logger, IFileSystem fileSystem)
        {
            Check.NotNull(logger, nameof(logger));
            Check.NotNull(fileSystem, nameof(fileSystem));
            _logger = logger;
            _fileSystem = fileSystem;
        }

        public QuarantineFileOperationAddResult AddFile(string source, string quarantinePath)
        {
            var dir = _fileSystem.Path.GetDirectoryName(quarantinePath);

            // Ensure base dir exists
            try
            {
                // A failure to create the folder is reported as FailureMoveFailed, the same value
                // a failed move returns.
                EnsureBaseDir(dir);
            }
            catch (Exception e) when (e is UnauthorizedAccessException || e is IOException)
            {
                _logger?.LogWarning(e, "Can't create the folder of {quarantinePath} to move file {source} to.", quarantinePath, source);
                return QuarantineFileOperationAddResult.FailureMoveFailed;
            }

            // Every pass through the loop that does not return ends with a 5 ms sleep, so five
            // failed attempts add at least 25 ms of waiting.
            const int max = 5;

            // 5 try logic
            for (var i = 0; i < max; i++)
            {
                try
                {
                    _fileSystem.File.Move(source, quarantinePath);
                    // Success also requires the source to be gone after the move. If it is still
                    // there, the loop sleeps and tries again.
                    if (!_fileSystem.File.Exists(source))
                    {
                        return QuarantineFileOperationAddResult.Success;
                    }
                }
                catch (UnauthorizedAccessException e)
                {
                    // Access denial is not retried. It ends the operation at once.
                    _logger?.LogWarning(e, "Can't move file {source} to {quarantinePath}.", source, quarantinePath);
                    return QuarantineFileOperationAddResult.FailureMoveFailed;
                }
                catch (FileNotFoundException e)
                {
                    // This handler must stay ahead of the IOException handler, because
                    // FileNotFoundException derives from IOException.
                    _logger?.LogWarning(e, "File {source} can't be moved to {quarantinePath}, because it doesn't exists.", source, quarantinePath);
                    return QuarantineFileOperationAddResult.FailureSourceLost;
                }
                catch (IOException e)
                {
                    // File.Move does not overwrite, so an existing destination makes further
                    // attempts pointless. That case returns FailureDestExist without retrying.
                    if (_fileSystem.File.Exists(quarantinePath))
                    {
                        _logger?.LogError(e, "Destination {quarantinePath} can't be overridden, move operation for {source} aborted.", source, quarantinePath);
                        return QuarantineFileOperationAddResult.FailureDestExist;
                    }
                    // Any other IOException falls through to the sleep and another attempt. i + 1
                    // reports attempts as 1 to 5.
                    _logger?.LogWarning(e, "{index} try move operation from {source} to {quarantinePath}, due to an IOException.", i + 1, source, quarantinePath);
                }

                // Waiting 5ms in hope that problematic situation will pass over
                Thread.Sleep(5);
            }

            // This is reached only when all five attempts ended without success or an earlier
            // terminal result.
            _logger?.LogError("More than 5 tries for move operation from {source} to {quarantinePath} file.", source, quarantinePath);
            return QuarantineFileOperationAddResult.FailureMoveFailed;
        }

        public QuarantineFileOperationRemoveResult RemoveFile(string source)
        {
            try
            {
                // If the file is missing, GetAttributes throws FileNotFoundException, which ends
                // as Success. For example, ReadOnly|Archive becomes Archive, which differs, so the
                // attributes are rewritten before Delete. Delete refuses read-only files with
                // UnauthorizedAccessException.
                var attributes = _fileSystem.File.GetAttributes(source);
                // ReSharper disable once MergeIntoPattern
                var newAttributes = attributes & ~FileAttributes.ReadOnly;
                if (attributes != newAttributes)
                {
                    _fileSystem.File.SetAttributes(source, newAttributes);
                }
                _fileSystem.File.Delete(source);
                return QuarantineFileOperationRemoveResult.Success;
            }
            catch (FileNotFoundException)
            {
                // A file that is already gone counts as removed, so repeating the call still
                // returns Success.
                _logger?.LogInformation("File {source} not found, delete operation succeeded (it no longer exists).", source);
                return QuarantineFileOperationRemoveResult.Success;
            }
            catch (UnauthorizedAccessException e)
            {
                _logger?.LogWarning(e, "Error while deleting {source}.", source);
                return QuarantineFileOperationRemoveResult.Failure;
            }
            catch (IOException e)
            {
                _logger?.LogWarning(e, "Error while deleting {source}.", source);
                return QuarantineFileOperationRemoveResult.Failure;
            }
        }

        public QuarantineFileOperationRevertResult RevertFile(string quarantinePath, string revertLocation)
        {
            try
            {
                // Unlike AddFile, folder creation sits inside the same try, so its access and I/O
                // errors map to Failure. There is no retry, and an existing revertLocation makes
                // Move fail.
                var dir = _fileSystem.Path.GetDirectoryName(revertLocation);

                // Ensure base dir exists
                EnsureBaseDir(dir);

                _fileSystem.File.Move(quarantinePath, revertLocation);

                return QuarantineFileOperationRevertResult.Success;
            }
            catch (UnauthorizedAccessException e)
            {
                _logger?.LogError(e, "Can't move file {quarantinePath} to {revertLocation}.", quarantinePath, revertLocation);
                return QuarantineFileOperationRevertResult.Failure;
            }
            catch (FileNotFoundException e)
            {
                // This handler is placed before the IOException handler for the same inheritance
                // reason as in AddFile.
                _logger?.LogError(e, "Can't move file {quarantinePath} to {revertLocation} because, because source file can't be found.", quarantinePath, revertLocation);
                return QuarantineFileOperationRevertResult.Failure;
            }
            catch (IOException e)
            {
                _logger?.LogError(e, "Can't move file {quarantinePath} to {revertLocation} because, due to IOException.", quarantinePath, revertLocation);
                return QuarantineFileOperationRevertResult.Failure;
            }
        }

        private void EnsureBaseDir(string directory)
        {
            // CreateDirectory also creates any missing parent folders. Its exceptions are left for
            // the callers to handle.
            if (!_fileSystem.Directory.Exists(directory))
            {
                _fileSystem.Directory.CreateDirectory(directory);
            }
        }
    }
}
