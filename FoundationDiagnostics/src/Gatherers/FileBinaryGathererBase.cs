using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Foundation.Common.Extensions;
using Foundation.Diagnostics.Backup;

namespace Foundation.Diagnostics.Gatherers
{
    /// <summary>
    /// Base implementation for file gatherers that hash generated diagnostics files and write the results to a text file.
    /// </summary>
    public abstract class FileBinaryGathererBase : FileGathererBase
    {
        /// <summary>
        /// Directory whose contents will be hashed.
        /// </summary>
        protected abstract IDirectoryInfo Directory { get; }

        protected FileBinaryGathererBase(IFileSystem fileSystem)
            : base(fileSystem)
        {
        }

        /// <summary>
        /// Scope identifier recorded alongside the hashing result. Defaults to an empty string.
        /// </summary>
        protected virtual string Scope => string.Empty;

        protected override async Task<FileGathererEntry> CollectAsyncCore(IDiagnosticsBackup backup, CancellationToken token)
        {
            IFileInfo resultFile = GenerateFileInfo(backup, DiagnosticsResultFileName);
            var directory = Directory;

            // Workers (Task.Run) accumulate into a thread-safe bag; the results are written in discovery order below.
            var hashes = new ConcurrentBag<(int Index, string Path, string Hash)>();

            // If the directory is absent no result file is created, yet the entry below still
            // refers to it.
            if (directory.Exists)
            {
                using var stream = resultFile.CreateAsyncWrite();
                using var sw = new StreamWriter(stream, Encoding.UTF8, bufferSize: 4096);

                // Hash each discovered file in the background.
                var tasks = new List<Task>();
                var index = 0;
                foreach (var file in directory.EnumerateFiles("*", SearchOption.AllDirectories))
                {
                    var current = file;
                    // Captures a per-iteration copy so each task keeps its own discovery position.
                    var fileIndex = index++;
                    tasks.Add(Task.Run(async () =>
                    {
                        string hash;
                        try
                        {
                            // A null hash string is written as an empty value rather than failing
                            // the concatenation below.
                            hash = await current.ComputeHashStringAsync<SHA256>(SHA256.Create(), token).ConfigureAwait(false) ?? string.Empty;
                        }
                        catch (IOException ex)
                        {
                            // Fall back to the error message so a single locked file does not break collection.
                            hash = ex.Message;
                        }

                        // Assumes every enumerated path starts with the directory path plus one
                        // separator; for "C:\logs\a\b.txt" under "C:\logs" this yields "a\b.txt".
                        var relativePath = current.FullName.Substring(directory.FullName.TrimEnd(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar).Length + 1);
                        hashes.Add((fileIndex, relativePath, hash));
                    }, token));
                }

                // All hashing must finish before writing; a failure other than IOException or a
                // cancellation surfaces here and the report stays unwritten.
                await Task.WhenAll(tasks).ConfigureAwait(false);

                // ConcurrentBag holds no order, so sorting by the index taken at enumeration time
                // restores discovery order; without it the report order would depend on which hash
                // finished first.
                foreach (var (_, path, hash) in hashes.OrderBy(p => p.Index))
                {
                    await sw.WriteLineAsync(path + " = " + hash).ConfigureAwait(false);
                }
            }

            // Returned whether or not the directory existed.
            return new FileGathererEntry(resultFile, Scope);
        }
    }
}
