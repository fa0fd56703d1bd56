using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.IO;
using System.IO.Abstractions;
using System.Threading;
using System.Threading.Tasks;
using Calvotor.Scanner.OnDemandScan.CatalogCollection;
using Calvotor.Scanner.Whitelist;
using Foundation.Annotations;
using Microsoft.Extensions.Logging;

namespace Calvotor.Scanner.OnDemandScan
{
    /// <summary>
    /// Walks the paths of a scan: a file is taken as it is, a folder with every file below it.
    /// Folders that cannot be read, links to other folders and what the whitelist holds are
    /// skipped. The walk holds while the run event is reset (the scan is paused) and stops when the
    /// token is cancelled.
    /// </summary>
    internal sealed class OnDemandScanPathsEnumerator : IOnDemandScanPathsEnumerator
    {
        private readonly ILogger _logger;
        private readonly IFileSystem _fileSystem;
        private readonly IWhitelistProvider _whitelist;

        public OnDemandScanPathsEnumerator(ILogger<OnDemandScanPathsEnumerator> logger, IFileSystem fileSystem, IWhitelistProvider whitelist)
        {
            Check.NotNull(logger, nameof(logger));
            Check.NotNull(fileSystem, nameof(fileSystem));
            Check.NotNull(whitelist, nameof(whitelist));

            _logger = logger;
            _fileSystem = fileSystem;
            _whitelist = whitelist;
        }

        /// <summary>
        /// Queues the files of the paths; adding is completed when the walk ends, also when it is
        /// cancelled.
        /// </summary>
        public void FillItemsCollection(IImmutableList<string> paths, IOnDemandScannerItemsCollection itemsCollection, EventWaitHandle runEvent, CancellationToken cancellationToken)
        {
            Check.NotNull(itemsCollection, nameof(itemsCollection));

            try
            {
                Walk(paths, folder => itemsCollection.TryAddFolder(folder), file => itemsCollection.TryAddFile(file), runEvent, cancellationToken);
                // A walk stopped by cancel throws here, so the caller sees a canceled scan rather
                // than a short complete one.
                cancellationToken.ThrowIfCancellationRequested();
            }
            finally
            {
                // Runs on success, failure and cancel alike, so a scanner waiting on the
                // collection can finish.
                itemsCollection.CompleteAdding();
            }
        }

        /// <summary>
        /// Counts the files of the paths; a cancelled count just ends.
        /// </summary>
        public void CountFiles(IImmutableList<string> paths, Action incrementFileCounter, EventWaitHandle runEvent, CancellationToken cancellationToken)
        {
            Check.NotNull(incrementFileCounter, nameof(incrementFileCounter));

            // The same walk as filling, with no folder step, so both see the same files unless the
            // tree changes between the two walks.
            Walk(paths, _ => { }, _ => incrementFileCounter(), runEvent, cancellationToken);
        }

        public void Dispose()
        {
        }

        public ValueTask DisposeAsync() => default;

        /// <summary>
        /// Depth-first, using an explicit stack, so deep trees do not grow the call stack. Files
        /// named directly are passed in list order before any folder is walked. A whitelisted
        /// folder is skipped with everything below it.
        /// </summary>
        private void Walk(IImmutableList<string> paths, Action<string> onFolder, Action<string> onFile, EventWaitHandle runEvent, CancellationToken cancellationToken)
        {
            Check.NotNull(paths, nameof(paths));
            Check.NotNull(runEvent, nameof(runEvent));

            var folders = new Stack<string>();
            foreach (var path in paths)
            {
                if (!Proceed(runEvent, cancellationToken))
                {
                    return;
                }

                if (_fileSystem.File.Exists(path))
                {
                    if (!_whitelist.IsWhitelisted(path))
                    {
                        onFile(path);
                    }
                }
                else if (_fileSystem.Directory.Exists(path))
                {
                    folders.Push(path);
                }
                else
                {
                    _logger.LogWarning("Path to scan not found: {Path}", path);
                }
            }

            while (folders.Count > 0)
            {
                var folder = folders.Pop();
                if (_whitelist.IsWhitelisted(folder))
                {
                    continue;
                }

                onFolder(folder);

                IEnumerable<string> entries;
                try
                {
                    // Enumeration is lazy, so read errors may also arise while iterating; the
                    // outer catch handles those.
                    entries = _fileSystem.Directory.EnumerateFileSystemEntries(folder);
                }
                catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
                {
                    _logger.LogDebug("Folder skipped: {Folder} ({Reason})", folder, e.Message);
                    continue;
                }

                try
                {
                    foreach (var entry in entries)
                    {
                        if (!Proceed(runEvent, cancellationToken))
                        {
                            return;
                        }

                        FileAttributes attributes;
                        try
                        {
                            attributes = _fileSystem.File.GetAttributes(entry);
                        }
                        catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
                        {
                            _logger.LogDebug("Entry skipped: {Entry} ({Reason})", entry, e.Message);
                            continue;
                        }

                        if ((attributes & FileAttributes.Directory) == 0)
                        {
                            if (!_whitelist.IsWhitelisted(entry))
                            {
                                onFile(entry);
                            }
                        }
                        else if ((attributes & FileAttributes.ReparsePoint) == 0)
                        {
                            // Folders that are reparse points, such as links and junctions, are
                            // not entered, so the walk avoids loops and does not cover the same
                            // tree twice.
                            folders.Push(entry);
                        }
                    }
                }
                catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
                {
                    // Entries passed before the failure stay counted or queued.
                    _logger.LogDebug("Folder skipped: {Folder} ({Reason})", folder, e.Message);
                }
            }
        }

        /// <summary>
        /// Returns false when canceled; otherwise blocks while runEvent is reset and goes on once
        /// it is set.
        /// </summary>
        private static bool Proceed(EventWaitHandle runEvent, CancellationToken cancellationToken)
        {
            if (cancellationToken.IsCancellationRequested)
            {
                return false;
            }

            // Waiting on the token's handle too lets a cancel end a pause.
            WaitHandle.WaitAny(new[] { runEvent, cancellationToken.WaitHandle });
            return !cancellationToken.IsCancellationRequested;
        }
    }
}
