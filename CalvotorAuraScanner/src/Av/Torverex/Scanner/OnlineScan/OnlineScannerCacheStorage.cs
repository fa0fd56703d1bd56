/*
 * Reads and writes the online scan cache as a single JSON file, passed through ObjectProtector
 * streams, at the path from IOnlineScannerCacheStoragePathProvider. Store and Restore run
 * synchronously under one lock, so a timer-driven write and a restore on the same instance never
 * touch the file at the same time. Both catch every exception, log it and report it, so a missing
 * or corrupt file gives an empty cache and a failed write loses only that write. Initialize makes
 * sure the target directory exists.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Abstractions;
using Foundation.Annotations;
using Foundation.Common.Diagnostics;
using Foundation.Common.Security;
using Foundation.Common.Serialization;
using Foundation.Composition;
using Foundation.Logging;
using Microsoft.Extensions.Logging;

namespace Calvotor.Aura.Scanner.OnlineScan
{
    /// <summary>
    ///     Storage for the cache of <see cref="IOnlineScannerCache" />. Synchronously writes to file or restores from file.
    /// </summary>
    internal sealed class OnlineScannerCacheStorage : IOnlineScannerCacheStorage, IInitializable
    {
        private readonly ILogger<OnlineScannerCacheStorage> _logger;
        private readonly IFileSystem _fileSystem;
        private readonly string _storageFilePath;
        /// <summary>
        /// Shared by Restore and Store to serialize access to the storage file within this
        /// instance.
        /// </summary>
        private readonly object _storageFileLock = new();

        public OnlineScannerCacheStorage(
            ILogger<OnlineScannerCacheStorage> logger,
            IOnlineScannerCacheStoragePathProvider pathProvider,
            IFileSystem fileSystem)
        {
            Check.NotNull(logger, nameof(logger));
            Check.NotNull(pathProvider, nameof(pathProvider));
            Check.NotNull(fileSystem, nameof(fileSystem));

            _logger = logger;
            _fileSystem = fileSystem;
            _storageFilePath = pathProvider.FilePath;
        }

        public void Initialize()
        {
            CreateStorageDirectory();
        }

        public IReadOnlyDictionary<string, OnlineScannerCacheItem> Restore()
        {
            // Starts empty, so a missing file, a read error or a JSON null result all give an
            // empty dictionary.
            var deserializedCache = new Dictionary<string, OnlineScannerCacheItem>();

            try
            {
                lock (_storageFileLock)
                {
                    if (_fileSystem.File.Exists(_storageFilePath))
                    {
                        using var fileStream = _fileSystem.FileStream.Create(
                            _storageFilePath,
                            FileMode.Open,
                            FileAccess.Read,
                            FileShare.Read);

                        // The exposing stream undoes the protection that Store applies through
                        // CreateProtectingStream, and JSON is read from the unprotected data.
                        using var deprotectingStream = ObjectProtector.CreateExposingStream(fileStream);
                        var readResult = ObjectFormatter.ReadJson<Dictionary<string, OnlineScannerCacheItem>>(
                            deprotectingStream);

                        if (readResult != null)
                        {
                            deserializedCache = readResult;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Error reading cache from path \"{path}\".", _storageFilePath);
                ExceptionPolicy.ReportException(e);
            }

            // This trace runs on failure too and then reports a count of 0.
            _logger.LogTrace("{type} restored {count} items from \"{path}\".",
                nameof(OnlineScannerCache),
                deserializedCache.Count,
                _storageFilePath);
            return deserializedCache;
        }

        public void Store(IReadOnlyDictionary<string, OnlineScannerCacheItem> storageItems)
        {
            try
            {
                lock (_storageFileLock)
                {
                    // FileMode.Create truncates any existing file, so each Store replaces the
                    // whole previous content rather than merging with it.
                    using var fileStream = _fileSystem.FileStream.Create(
                        _storageFilePath,
                        FileMode.Create,
                        FileAccess.Write,
                        FileShare.Read);

                    using var protectingStream = ObjectProtector.CreateProtectingStream(fileStream);
                    ObjectFormatter.WriteJson(storageItems, protectingStream);
                }

                // The success trace sits outside the lock and is reached only when the write did
                // not throw.
                _logger.LogTrace("{type} stored {count} items to \"{path}\".",
                    nameof(OnlineScannerCache),
                    storageItems.Count,
                    _storageFilePath);
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Error writing cache to path \"{path}\".", _storageFilePath);
                ExceptionPolicy.ReportException(e);
            }
        }

        private void CreateStorageDirectory()
        {
            var directory = _fileSystem.Path.GetDirectoryName(_storageFilePath);

            // Only IOException and UnauthorizedAccessException are logged here; any other
            // exception leaves Initialize uncaught. If the directory stays missing, later Store
            // calls fail inside their own catch.
            if (!_fileSystem.Directory.Exists(directory))
            {
                try
                {
                    _fileSystem.Directory.CreateDirectory(directory);
                }
                catch (Exception e)
                when (e is System.IO.IOException ||
                      e is UnauthorizedAccessException)
                {
                    _logger.Error(e, "Error creating directory for storage file: " + directory);
                }
            }
        }
    }
}
