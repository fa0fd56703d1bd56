/*
 * Each Create call returns a new DiagnosticsBackup sharing the injected file system. Every
 * returned backup builds and deletes its own temp directory.
 */
using System.IO.Abstractions;
using Foundation.Annotations;

namespace Foundation.Diagnostics.Backup {
    public sealed class DiagnosticsBackupFactory : IDiagnosticsBackupFactory {
        private readonly IFileSystem fileSystem;

        public DiagnosticsBackupFactory(IFileSystem fileSystem) {
            this.fileSystem = Check.NotNull(fileSystem, nameof(fileSystem));
        }

        /// <inheritdoc />
        public IDiagnosticsBackup Create() {
            return new DiagnosticsBackup(fileSystem);
        }
    }
}
