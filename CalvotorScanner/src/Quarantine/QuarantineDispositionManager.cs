/*
 * Holds the path-to-disposition map in memory and persists it through the storage after each
 * successful change. Initialize loads the stored entries. AddDisposition, RemoveDisposition and
 * UpdateDisposition change the concurrent dictionary, and only when a change succeeds do they ask
 * the TaskRunner to run Save. Save hands the whole live dictionary to storage. Failed changes are
 * only logged, and callers get no result telling them so. Disposing the manager disposes the
 * runner.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Common.Threading;
using Foundation.Composition;
using Microsoft.Extensions.Logging;

namespace Calvotor.Scanner.Quarantine
{
    internal class QuarantineDispositionManager : IQuarantineDispositionManager, IInitializable, IDisposable, IAsyncDisposable
    {
        private readonly ILogger _logger;
        private readonly IQuarantineDispositionStorage _dispositionStorage;
        private readonly TaskRunner _saveTaskRunner;

        public QuarantineDispositionManager(
            ILogger<QuarantineDispositionManager> logger,
            IQuarantineDispositionStorage dispositionStorage)
        {
            Check.NotNull(logger, nameof(logger));
            Check.NotNull(dispositionStorage, nameof(dispositionStorage));

            _logger = logger;
            _dispositionStorage = dispositionStorage;
            // Save is bound here, so every Run call persists the entire current map rather than
            // the single change that triggered it.
            _saveTaskRunner = new TaskRunner(Save);
        }

        private readonly ConcurrentDictionary<string, QuarantineItemDispositionInfo> _pathToDispositions
            = new ConcurrentDictionary<string, QuarantineItemDispositionInfo>();

        /// <summary>
        /// This exposes the live concurrent dictionary, not a copy, so readers see changes made
        /// after they got it.
        /// </summary>
        public IReadOnlyDictionary<string, QuarantineItemDispositionInfo> Dispositions => _pathToDispositions;

        /// <summary>
        /// Load uses TryAdd, so a stored entry whose path was already added at runtime is logged as
        /// an error and skipped.
        /// </summary>
        public void Initialize()
        {
            Load();
        }

        public void Dispose()
        {
            _saveTaskRunner.Dispose();
        }

        public async ValueTask DisposeAsync()
        {
            await _saveTaskRunner.DisposeAsync().ConfigureAwait(false);
        }

        public bool TryGetDisposition(string path, out QuarantineItemDispositionInfo dispositionInfo)
        {
            return _pathToDispositions.TryGetValue(path, out dispositionInfo);
        }

        public void AddDisposition(string path, QuarantineItemDispositionInfo dispositionInfo)
        {
            // TryAdd never overwrites. Adding a path that already has a disposition fails, only
            // logs an error, and does not trigger a save.
            bool addedSuccessfully = _pathToDispositions.TryAdd(path, dispositionInfo);

            if (addedSuccessfully)
            {
                _logger.LogDebug("Added disposition {0} of item with path {1}", dispositionInfo, path);
                _saveTaskRunner.Run();
            }
            else
            {
                _logger.LogError("Failed to add disposition {0} of item with path {1}", dispositionInfo, path);
            }
        }

        public void RemoveDisposition(string path)
        {
            bool removedSuccessfully = _pathToDispositions.TryRemove(path, out var removedValue);

            if (removedSuccessfully)
            {
                _logger.LogDebug("Removed disposition {0} of item with path {1}", removedValue, path);
                _saveTaskRunner.Run();
            }
            else
            {
                _logger.LogError("Failed to remove disposition of item with path {0}", path);
            }
        }


        public void UpdateDisposition(
            string path,
            QuarantineItemDispositionInfo newValue,
            QuarantineItemDispositionInfo comparisonValue)
        {
            // TryUpdate replaces the value only if the current one equals comparisonValue under
            // default equality. A stale comparison value leaves the entry unchanged and is logged
            // as an error.
            bool updatedSuccessfully = _pathToDispositions.TryUpdate(path, newValue, comparisonValue);

            if (updatedSuccessfully)
            {
                _logger.LogDebug("Updated disposition {0} -> {1} of item with path {2}", comparisonValue, newValue, path);
                _saveTaskRunner.Run();
            }
            else
            {
                _logger.LogError("Failed to update disposition {0} -> {1} of item with path {2}", comparisonValue, newValue, path);
            }
        }

        private void Load()
        {
            var dispositions = _dispositionStorage.Load();

            foreach (var disposition in dispositions)
            {
                if (!_pathToDispositions.TryAdd(disposition.Key, disposition.Value))
                {
                    _logger.LogError("Failed to load dispositions {0}", disposition);
                }
            }

            // The guard skips building and formatting the key:value projection of the whole map
            // when debug logging is off.
            if (_logger.IsEnabled(LogLevel.Debug))
            {
                _logger.LogDebug("Loaded {0} dispositions: {1}", _pathToDispositions.Count, from p in _pathToDispositions select $"{p.Key}:{p.Value}");
            }
        }

        private void Save()
        {
            // The storage copies the live dictionary into an array before writing, so changes made
            // later are picked up by the next save.
            _dispositionStorage.Save(_pathToDispositions);
        }
    }
}
