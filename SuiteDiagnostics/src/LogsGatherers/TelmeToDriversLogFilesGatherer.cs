/*
 * Yields the files in two driver-log folders for the diagnostics backup. One folder is under the
 * vendor folder in Program Files and the other is under the vendor folder in common application
 * data. Each folder is checked on its own. Every file from either folder gets the same category
 * label, so the label does not tell which folder a file came from.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.IO.Abstractions;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Diagnostics;
using Foundation.Diagnostics.Backup;
using Foundation.Diagnostics.LogsGatherers;

namespace Suite.Diagnostics.LogsGatherers
{
    [Export(typeof(IFilesGatherer))]
    internal class TelmeToDriversLogFilesGatherer : LogFilesGathererBase
    {
        [ImportingConstructor]
        public TelmeToDriversLogFilesGatherer(IFileSystem fileSystem)
            : base(fileSystem)
        {
        }

        protected override async IAsyncEnumerable<FileGathererEntry> CollectAsyncCore(IDiagnosticsBackup backup, [EnumeratorCancellation] CancellationToken token)
        {
            // Awaiting the completed task only satisfies the async iterator form; no real
            // asynchronous work happens here, and the backup argument is not read.
            await Task.CompletedTask.ConfigureAwait(false);

            var varDrivers = Path.Combine(GetFolderPath(), "Velraren", "AvDrivers", "log");
            // A missing folder is skipped without error. EnumerateFiles lists only the top level,
            // so files in subfolders are not yielded.
            if (FileSystem.Directory.Exists(varDrivers))
            {
                foreach (var path in FileSystem.Directory.EnumerateFiles(varDrivers))
                {
                    yield return new FileGathererEntry(FileSystem.FileInfo.FromFileName(path), "AvDrivers");
                }
            }

            var legacy = Path.Combine(GetProgramData(), "Velraren", "log", "av-drivers");
            if (FileSystem.Directory.Exists(legacy))
            {
                foreach (var path in FileSystem.Directory.EnumerateFiles(legacy))
                {
                    yield return new FileGathererEntry(FileSystem.FileInfo.FromFileName(path), "AvDrivers");
                }
            }
        }

        /// <summary>
        /// Both path helpers resolve the special folder on each call, so the result follows the
        /// machine's configured location.
        /// </summary>
        private static string GetFolderPath()
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "Velraren Software");
        }

        private static string GetProgramData()
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Velraren Software");
        }
    }
}
