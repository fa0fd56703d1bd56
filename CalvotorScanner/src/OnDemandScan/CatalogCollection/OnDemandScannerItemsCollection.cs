/*
 * Queues file paths for an on-demand scan. Producers register folders and files in a PathsCache,
 * and each file the cache accepts goes into a blocking queue as a list of path segments. Consumers
 * take each file back as a full Win32 long path. The cache lives only until CompleteAdding or
 * Dispose frees it, and adding after that throws. OverallItemsCount counts every file ever queued,
 * not the number still waiting.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Foundation.Common.IO;
using Foundation.Common.IO.Caching;

namespace Calvotor.Scanner.OnDemandScan.CatalogCollection
{
    internal class OnDemandScannerItemsCollection : IOnDemandScannerItemsCollection, IDisposable
    {
        private static readonly string Separator = Path.DirectorySeparatorChar.ToString();

        /// <summary>
        /// Each entry is the segment list the cache produced for an added file; TryTakeFile joins
        /// it back into a path.
        /// </summary>
        private readonly BlockingCollection<IReadOnlyList<string>> _items;
        private PathsCache _pathsCache;

        private long _overalItemsCount;

        public long OverallItemsCount => _overalItemsCount;

        public OnDemandScannerItemsCollection()
        {
            _items = new BlockingCollection<IReadOnlyList<string>>();
            _pathsCache = PathsCache.Create();
        }

        public void Dispose()
        {
            FreePathsCache();
            _items.Dispose();
        }

        public bool TryAddFolder(string path)
        {
            if (_pathsCache == null)
            {
                throw new InvalidOperationException();
            }

            // Folders are only recorded in the cache, never queued, so they do not change the
            // count.
            return _pathsCache.TryCreateFolderByPath(LongPathHelper.TrimWin32LongPath(path), out IReadOnlyList<string> _, out CacheTreeNode _);
        }

        public bool TryAddFile(string path)
        {
            if (_pathsCache == null)
            {
                throw new InvalidOperationException();
            }

            if (_pathsCache.TryCreateFileByPath(LongPathHelper.TrimWin32LongPath(path), out IReadOnlyList<string> item, out CacheTreeNode _))
            {
                _items.Add(item);
                // Interlocked keeps the count exact when files are added from several threads at
                // once.
                Interlocked.Increment(ref _overalItemsCount);
                return true;
            }

            return false;
        }

        public bool TryTakeFile(out string file, int timeout, CancellationToken cancellationToken)
        {
            if (_items.TryTake(out var item, timeout, cancellationToken))
            {
                // Segments are joined with the platform separator, then given back the long-path
                // form that adding trimmed off.
                file = LongPathHelper.GetWin32LongPath(string.Join(Separator, item));
                return true;
            }

            file = string.Empty;
            return false;
        }

        public void CompleteAdding()
        {
            _items.CompleteAdding();
            // With the cache freed, any later TryAddFolder or TryAddFile throws
            // InvalidOperationException, while takers can still drain what is already queued.
            FreePathsCache();
        }

        private void FreePathsCache()
        {
            _pathsCache?.Dispose();
            _pathsCache = null;
        }
    }
}
