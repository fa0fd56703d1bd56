using System;
using System.IO;
using System.IO.Abstractions;
using Foundation.Annotations;
using Foundation.SystemInstallation.Executor;
using NLog;

namespace Suite.Installer.Cleanup.FileSystem
{
    /// <summary>
    /// A path that is in use or denied is reported as FailedToRemove, so that the caller can leave
    /// it for the next start.
    /// </summary>
    internal sealed class PathRemover : IPathRemover
    {
        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

        private readonly IFileSystem _fileSystem;
        private readonly ISystemChangesExecutor _systemChangesExecutor;

        public PathRemover(IFileSystem fileSystem, ISystemChangesExecutor systemChangesExecutor)
        {
            Check.NotNull(fileSystem, nameof(fileSystem));
            Check.NotNull(systemChangesExecutor, nameof(systemChangesExecutor));

            _fileSystem = fileSystem;
            _systemChangesExecutor = systemChangesExecutor;
        }

        public PathRemoveResult RemovePath(string path)
        {
            // Existence is checked once, before the delete; the folder check wins if both would
            // match.
            var isFolder = _fileSystem.Directory.Exists(path);
            if (!isFolder && !_fileSystem.File.Exists(path))
            {
                Logger.Debug("Path {0} not found", path);
                return PathRemoveResult.NotFound;
            }

            Logger.Info("Removing {0}", path);
            // Only IO and access errors become FailedToRemove; any other exception reaches the
            // caller.
            try
            {
                _systemChangesExecutor.Execute(() =>
                {
                    if (isFolder)
                    {
                        // recursive: true removes the folder and everything in it in one call.
                        _fileSystem.Directory.Delete(path, recursive: true);
                    }
                    else
                    {
                        _fileSystem.File.Delete(path);
                    }
                });
            }
            catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
            {
                Logger.Warn(ex, "Failed to remove {0}", path);
                return PathRemoveResult.FailedToRemove;
            }

            // Also returned when the executor skips the change, because the skip raises no error.
            return PathRemoveResult.Removed;
        }
    }
}
