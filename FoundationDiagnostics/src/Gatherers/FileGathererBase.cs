using System;
using System.Collections.Generic;
using System.IO.Abstractions;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Diagnostics.Backup;

namespace Foundation.Diagnostics.Gatherers
{
    public abstract class FileGathererBase : IFilesGatherer
    {
        private readonly IFileSystem _fileSystem;

        protected abstract string DiagnosticsResultFileName { get; }

        protected FileGathererBase(IFileSystem fileSystem)
        {
            // Rejects a null file system at construction so later path and file calls need no
            // checks.
            _fileSystem = Check.NotNull(fileSystem, nameof(fileSystem));
        }

        protected IFileSystem FileSystem => _fileSystem;

        /// <summary>
        /// Collects the gatherer output and yields it as an asynchronous stream.
        /// </summary>
        public async IAsyncEnumerable<FileGathererEntry> CollectAsync(IDiagnosticsBackup backup, [EnumeratorCancellation] CancellationToken token)
        {
            Check.NotNull(backup, nameof(backup));
            // Disposed when the enumeration completes or is abandoned, so the duration covers
            // CollectAsyncCore plus the consumer's handling of the yielded entry.
            using var debugDuration = DurationTracker.DebugDuration(GetType(), "Generate files", null);

            var entry = await CollectAsyncCore(backup, token).ConfigureAwait(false);

            // Each gatherer yields exactly one entry; the stream shape lets callers consume
            // gatherers uniformly.
            yield return entry;
        }

        protected IFileInfo GenerateFileInfo(IDiagnosticsBackup backup, string resultFileName)
        {
            Check.NotNull(backup, nameof(backup));

            // This generates the full path for the Diagnostics backup result file. Please build sub if you need sub folders.
            var resultFile = FileSystem.Path.Combine(backup.Directory.FullName, resultFileName);
            // Only builds a file descriptor; nothing is created on disk here.
            return FileSystem.FileInfo.FromFileName(resultFile);
        }

        /// <summary>
        /// Do the actual file generation work. The file path is relative to the diagnostics result folder.
        /// </summary>
        protected abstract Task<FileGathererEntry> CollectAsyncCore(IDiagnosticsBackup backup, CancellationToken token);
    }
}
