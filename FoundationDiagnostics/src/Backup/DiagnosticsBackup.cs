/*
 * Owns a scratch directory for diagnostics output. The directory is created under the system temp
 * path, with a random name, the first time Directory is read. Dispose deletes it together with its
 * contents.
 */
using System;
using System.IO.Abstractions;
using Foundation.Annotations;

namespace Foundation.Diagnostics.Backup {
    internal sealed class DiagnosticsBackup : IDiagnosticsBackup {
        private readonly IFileSystem fileSystem;
        private readonly Lazy<IDirectoryInfo> directory;

        public DiagnosticsBackup(IFileSystem fileSystem) {
            this.fileSystem = Check.NotNull(fileSystem, nameof(fileSystem));
            // Lazy defers creation until first use and, in its default thread-safe mode, builds
            // the directory only once.
            directory = new Lazy<IDirectoryInfo>(BuildInternalDirectory);
        }

        public IDirectoryInfo Directory => directory.Value;

        private IDirectoryInfo BuildInternalDirectory() {
            IPath path = fileSystem.Path;
            string combinedPath = path.Combine(path.GetTempPath(), path.GetRandomFileName());
            return fileSystem.Directory.CreateDirectory(combinedPath);
        }

        public void Dispose() {
            try {
                if (Directory.Exists) {
                    Directory.Delete(recursive: true);
                }
            }
            catch {
            }
        }
    }
}
