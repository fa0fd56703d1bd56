/*
 * Keeps an in-memory set of the file names of quarantined items that QuarantineHelper classifies
 * as ransomware, so callers can test a path with Contains. Initialize must run first: it fills the
 * set from the current quarantine items and then subscribes to add, remove and revert events, all
 * inside one BlockMutation scope. Reverted items are handled the same way as removed ones. A
 * ReaderWriterLockSlim lets many Contains calls read at once, while seeding and event handlers
 * take the write lock. Dispose detaches the handlers and frees the lock once, serialized by _sync.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Calvotor.Abstractions.Quarantine;
using Foundation.Annotations;
using Foundation.Composition;

namespace Calvotor.Aura.Scanner.OnAccessScan
{
    internal class ExecuteBlockListProvider : IExecuteBlockListProvider, IInitializable, IDisposable
    {
        private readonly IQuarantineContents _quarantineContents;
        /// <summary>
        /// Uses the default string comparer, so matching is exact and case-sensitive: "C:\a.exe"
        /// and "c:\a.exe" are different entries.
        /// </summary>
        private readonly HashSet<string> _alertedQuarantineProcessingItems;
        /// <summary>
        /// Shared by readers in Contains and by writers in seeding and in each event handler.
        /// </summary>
        private readonly ReaderWriterLockSlim _lockSlim;
        /// <summary>
        /// Only Dispose locks on this, so the _disposed check and the teardown run as one step.
        /// </summary>
        private readonly object _sync;
        private bool _disposed;

        public ExecuteBlockListProvider(IQuarantineContents quarantineContents)
        {
            _alertedQuarantineProcessingItems = new HashSet<string>();
            _lockSlim = new ReaderWriterLockSlim();
            _sync = new object();

            Check.NotNull(quarantineContents, nameof(quarantineContents));

            _quarantineContents = quarantineContents;
        }

        public void Initialize()
        {
            using (_quarantineContents.BlockMutation())
            {
                // The set is written here, so this takes the write lock even though no handler is
                // attached yet.
                UsingWriteLock(UpdateRansomBlockList);
                // Handlers are attached only after seeding, inside the same BlockMutation scope,
                // so the seed and the later events both apply to one set.
                _quarantineContents.ItemsAdded += OnItemsAdded;
                _quarantineContents.ItemsRemoved += OnItemsRemoved;
                _quarantineContents.ItemsReverted += OnItemsReverted;
            }
        }

        public void Dispose()
        {
            lock (_sync)
            {
                if (_disposed)
                {
                    // A repeated Dispose returns here, so handlers are not detached twice and the
                    // lock is not disposed twice.
                    return;
                }

                _disposed = true;
                _quarantineContents.ItemsAdded -= OnItemsAdded;
                _quarantineContents.ItemsRemoved -= OnItemsRemoved;
                _quarantineContents.ItemsReverted -= OnItemsReverted;
                _lockSlim.Dispose();
            }
        }

        /// <summary>
        /// Compares path only against stored File.Name values and blocks only while a writer holds
        /// the lock.
        /// </summary>
        public bool Contains(string path)
        {
            _lockSlim.EnterReadLock();
            try
            {
                return _alertedQuarantineProcessingItems.Contains(path);
            }
            finally
            {
                _lockSlim.ExitReadLock();
            }
        }

        private void OnItemsAdded(object o, QuarantineItemsAddEventArgs quarantineItemsAddEventArgs)
        {
            OnQuarantineItemsAdded(quarantineItemsAddEventArgs.Items);
        }

        private void OnItemsRemoved(object _, QuarantineItemsRemoveEventArgs quarantineItemsAddEventArgs)
        {
            OnQuarantineItemsRemoved(quarantineItemsAddEventArgs.Items);
        }

        private void OnItemsReverted(object _, QuarantineItemsRevertEventArgs quarantineItemsUpdateEventArgs)
        {
            // Projecting each revert entry to its Item sends reverted items down the removal path,
            // so reverted ransomware leaves the set.
            OnQuarantineItemsRemoved(quarantineItemsUpdateEventArgs.Items.Select(p => p.Item));
        }

        private void OnQuarantineItemsAdded(IEnumerable<QuarantineItem> items)
        {
            foreach (var quarantine in items)
            {
                // Items that are not ransomware never enter the set.
                if (!QuarantineHelper.IsRansomware(quarantine))
                {
                    continue;
                }

                // The write lock is taken per item, so readers can run between items, and Add
                // ignores a name that is already present.
                UsingWriteLock(() => _alertedQuarantineProcessingItems.Add(quarantine.File.Name));
            }
        }

        private void OnQuarantineItemsRemoved(IEnumerable<QuarantineItem> items)
        {
            foreach (var quarantine in items)
            {
                if (!QuarantineHelper.IsRansomware(quarantine))
                {
                    continue;
                }

                // Entries are names, so if two ransomware items share a File.Name, removing either
                // one clears the shared entry; a name that is absent is a no-op.
                UsingWriteLock(() => _alertedQuarantineProcessingItems.Remove(quarantine.File.Name));
            }
        }

        private void UsingWriteLock(Action action)
        {
            _lockSlim.EnterWriteLock();
            try
            {
                action();
            }
            finally
            {
                // Released in finally, so an exception from the action does not leave the lock
                // held.
                _lockSlim.ExitWriteLock();
            }
        }

        /// <summary>
        /// The caller must hold the write lock, because this writes the set directly.
        /// </summary>
        private void UpdateRansomBlockList()
        {
            foreach (var item in _quarantineContents.Items)
            {
                if (!QuarantineHelper.IsRansomware(item))
                {
                    continue;
                }

                _alertedQuarantineProcessingItems.Add(item.File.Name);
            }
        }
    }
}
