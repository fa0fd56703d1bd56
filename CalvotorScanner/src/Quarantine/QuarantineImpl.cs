/*
 * Keeps a thread-safe catalogue of quarantined files keyed by Guid, and moves files into and out
 * of the quarantine folder through IQuarantineFileOperations. The catalogue is an immutable
 * dictionary that is swapped atomically and then persisted through a background save runner.
 * Per-path dispositions record file moves that have not finished yet; Initialize loads the
 * catalogue, drops dispositions that fail validation and queues each remaining one for
 * InitializeQuarantineItem, and HasDisposition queues them again on demand. Concurrent work on the
 * same item is serialised by claiming its Guid in _activeItemOperation, and BlockMutation lets a
 * caller freeze all catalogue changes by taking the write side of _dataLock.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.IO.Abstractions;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Calvotor.Abstractions;
using Calvotor.Abstractions.Quarantine;
using Calvotor.Abstractions.Scanner;
using Calvotor.Common.Config;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Common.IO;
using Foundation.Common.Threading;
using Foundation.Common.Time;
using Foundation.Composition;
using JetBrains.Annotations;
using Microsoft.Extensions.Logging;
using NotNullAttribute = JetBrains.Annotations.NotNullAttribute;
using UsedImplicitlyAttribute = JetBrains.Annotations.UsedImplicitlyAttribute;

namespace Calvotor.Scanner.Quarantine
{
    /// <summary>
    /// Exposes one shared state through several quarantine interfaces; every mutation of _items
    /// goes through ApplyQuarantineChanges so that it is both blocked by BlockMutation and followed
    /// by a save.
    /// </summary>
    [UsedImplicitly]
    internal sealed class QuarantineImpl : IQuarantineContentsInternal, IQuarantineControlsInternal,
        IQuarantineMigrationControls, IQuarantineDispositionProvider, IInitializable
    {
        #region Private Fields

        private readonly ILogger _logger;
        private readonly ICalendarTimeService _calendarTimeService;
        private readonly IFileSystem _fileSystem;
        private readonly ILocationsProvider _locationsProvider;
        private readonly IQuarantineFileOperations _quarantineFileOperations;
        private readonly IQuarantineDispositionManager _dispositionManager;
        private readonly IDispositionIntegrityValidator _dispositionIntegrityValidator;
        private readonly IQuarantineStorage _quarantineStorage;
        private readonly IScannerCatalog _scannerCatalog;
        /// <summary>
        /// Wraps Save; it is started after every catalogue change so that the latest _items
        /// snapshot is written to storage.
        /// </summary>
        private readonly TaskRunner _saveTaskRunner;
        /// <summary>
        /// Used the other way round from the usual pattern: mutators take the read side so several
        /// can run together, and BlockMutation takes the write side to exclude all of them at once.
        /// </summary>
        private readonly ReaderWriterLockSlim _dataLock = new ReaderWriterLockSlim();

        /// <summary>
        /// Per-item claim table: a Guid is present while a Remove, Revert or Init operation owns
        /// that item. Other operations on the same Guid spin until TryRemove releases it.
        /// </summary>
        private readonly
            ConcurrentDictionary<Guid, QuarantineItemOperation>
            _activeItemOperation =
                new ConcurrentDictionary<Guid, QuarantineItemOperation>();

        /// <summary>
        /// Used as a set of source paths with an Add in progress; the values are always null and
        /// only key presence matters.
        /// </summary>
        private readonly ConcurrentDictionary<string, object> _activeAddOperations =
            new ConcurrentDictionary<string, object>();

        private readonly ITaskQueue _taskQueue;
        private readonly ITaskQueueOwnershipToken _consumerToken;

        /// <summary>
        /// Replaced as a whole, never edited in place, so readers can use a snapshot without
        /// locking while ApplyChange publishes new versions with compare-and-exchange.
        /// </summary>
        private IImmutableDictionary<Guid, QuarantineItem> _items =
            ImmutableDictionary.Create<Guid, QuarantineItem>();

        #endregion

        #region Public Constructors

        public QuarantineImpl([NotNull] ILogger<QuarantineImpl> logger, [NotNull]
            ICalendarTimeService calendarTimeService,
            [NotNull] IFileSystem fileSystem, [NotNull] ILocationsProvider locationsProvider,
            [NotNull] IQuarantineFileOperations quarantineFileOperations,
            [NotNull] IQuarantineDispositionManager dispositionManager,
            [NotNull] IDispositionIntegrityValidator dispositionIntegrityValidator,
            [NotNull] IQuarantineStorage quarantineStorage,
            [NotNull] IScannerCatalog scannerCatalog)
        {
            Check.NotNull(logger, nameof(logger));
            Check.NotNull(calendarTimeService, nameof(calendarTimeService));
            Check.NotNull(fileSystem, nameof(fileSystem));
            Check.NotNull(locationsProvider, nameof(locationsProvider));
            Check.NotNull(quarantineFileOperations, nameof(quarantineFileOperations));
            Check.NotNull(dispositionManager, nameof(dispositionManager));
            Check.NotNull(dispositionIntegrityValidator, nameof(dispositionIntegrityValidator));
            Check.NotNull(quarantineStorage, nameof(quarantineStorage));
            Check.NotNull(scannerCatalog, nameof(scannerCatalog));

            _logger = logger;
            _calendarTimeService = calendarTimeService;
            _fileSystem = fileSystem;
            _locationsProvider = locationsProvider;
            _quarantineFileOperations = quarantineFileOperations;
            _dispositionManager = dispositionManager;
            _dispositionIntegrityValidator = dispositionIntegrityValidator;
            _quarantineStorage = quarantineStorage;
            _scannerCatalog = scannerCatalog;

            // Save reads _items when it runs, not when Run is called, so each save writes the
            // newest snapshot available at that moment.
            _saveTaskRunner = new TaskRunner(Save);

            // The queue runs the deferred disposition work from Initialize and HasDisposition;
            // _consumerToken is its ownership token and is released in Dispose.
            _taskQueue = TaskQueueFactory.CreateWithLogging(nameof(QuarantineImpl),
                out _consumerToken);
        }

        #endregion

        #region Public Events

        public event EventHandler<QuarantineItemsAddEventArgs> ItemsAdded;

        public event EventHandler<QuarantineItemsRemoveEventArgs> ItemsRemoved;

        public event EventHandler<QuarantineItemsRevertEventArgs> ItemsReverted;

        public event EventHandler<QuarantineItemRevertEventArgs> ItemReverting;

        public event EventHandler<QuarantineItemRevertEventArgs> ItemRevertFailed;

        /// <summary>
        /// Raised with a plain invoke, unlike the other events, so an exception from a handler
        /// escapes and aborts the Add; the finally block still releases the source path.
        /// </summary>
        public event EventHandler<ValueEventArgs<string>> ItemAdding;

        #endregion

        #region Public Properties

        /// <summary>
        /// Builds a new list from the current snapshot on every access; the order follows the hash
        /// dictionary and is not insertion order.
        /// </summary>
        public IImmutableList<QuarantineItem> Items => _items.Values.ToImmutableList();

        #endregion

        #region Public Methods

        /// <summary>
        /// Order matters: dispositions are validated against the loaded items, so Load must run
        /// first, and only the dispositions that survive validation are queued for completion.
        /// </summary>
        public void Initialize()
        {
            Load();
            ValidateDispositions();

            // Each disposition is finished asynchronously on the task queue, so Initialize returns
            // before pending file moves or deletions are retried.
            foreach (var disposition in _dispositionManager.Dispositions)
                _taskQueue.WithOperationName("DispositionValidate")
                    .Enqueue(() => InitializeQuarantineItem(disposition.Key));
        }

        /// <summary>
        /// Releases the queue token and the save runner first; the data lock is disposed last.
        /// </summary>
        public void Dispose()
        {
            _consumerToken.Dispose();
            _saveTaskRunner.Dispose();
            _dataLock.Dispose();
        }

        public async ValueTask DisposeAsync()
        {
            await _consumerToken.DisposeAsync().ConfigureAwait(false);
            await _saveTaskRunner.DisposeAsync().ConfigureAwait(false);
            _dataLock.Dispose();
        }

        /// <summary>
        /// Moves the file at source into the quarantine folder, records the item under threatId and
        /// raises ItemsAdded. Only one Add per source path may run at a time; a second concurrent
        /// call throws QuarantineException.
        /// </summary>
        public async Task<QuarantineItem> Add(Guid scannerId, Guid threatId, AvFileInfo file,
            IReadOnlyCollection<AvMalwareInfo> threats, string source)
        {
            Check.NotNull(file, nameof(file));
            Check.NotEmpty(threats, nameof(threats));
            Check.NotEmpty(source, nameof(source));

            // A failed TryAdd means another Add owns this source; this call throws without
            // touching the entry, so the owning call still removes it in its own finally.
            if (!_activeAddOperations.TryAdd(source, null))
            {
                _logger.LogError("duplicate item added to the _activeAddOperations {Id}", source);
                throw new QuarantineException("duplicate item added to the _activeAddOperations " +
                                              source);
            }

            // Any existing disposition for the path means an earlier add or removal of this file
            // has not finished, so a new add is refused.
            if (_dispositionManager.TryGetDisposition(source, out var disposition))
            {
                // The throws below happen before the try block, so the claim on the source path
                // must be released here by hand.
                _activeAddOperations.TryRemove(source, out _);
                switch (disposition.Disposition)
                {
                    case Disposition.MoveToQuarantine:
                        _logger.LogError(
                            "An item {Id} that already exists in the quarantine is added again. " +
                            "Last disposition {Disposition}. Please file a bug report!",
                            source,
                            disposition);
                        throw new QuarantineException(
                            $"Cannot add the item {source} in the quarantine. " +
                            $"Last disposition {disposition}.");
                    case Disposition.Remove:
                        _logger.LogError(
                            "An item {Id} that already exists in the quarantine is added again. " +
                            "Last disposition {Disposition}. Please file a bug report!",
                            source,
                            disposition);
                        throw new InvalidOperationException(
                            $"Cannot add the item {source} in the quarantine. " +
                            $"Last disposition {disposition}.");
                    default:
                        throw new NotImplementedException(
                            $"Unhandled disposition target {disposition}.");
                }
            }

            try
            {
                _logger.LogDebug("Adding item {Id}", source);

                // Handlers see the source path before any file is moved.
                ItemAdding?.Invoke(this, ValueEventArgs.Create(source));

                // Starts with the threat id as the folder name; only the on-disk name changes on a
                // collision, and the catalogue key stays threatId.
                var quarantineId = threatId;
                while (true)
                {
                    // Example: with threatId 1111…, the first attempt targets
                    // QuarantineFolder\1111…; if that exists, FailureDestExist picks a fresh Guid
                    // and the loop retries with that name.
                    var quarantinedPath = _fileSystem.Path.Combine(
                        _locationsProvider.QuarantineFolder,
                        quarantineId.ToString("D"));
                    var newItem = new QuarantineItem(
                        file,
                        threatId,
                        threats.ToImmutableList(),
                        _calendarTimeService.GetCurrent(),
                        quarantinedPath);

                    // The blocking file move runs on the thread pool and is awaited.
                    var quarantineResult = await Task.Run(
                        () => _quarantineFileOperations.AddFile(source, quarantinedPath)).ConfigureAwait(false);
                    switch (quarantineResult)
                    {
                        // The item is still catalogued and announced; the MoveToQuarantine
                        // disposition lets InitializeQuarantineItem retry the move later through
                        // Initialize or HasDisposition.
                        case QuarantineFileOperationAddResult.FailureMoveFailed:
                            // Item has already been added in the quarantine so set the disposition as MoveToQuarantine
                            _dispositionManager.AddDisposition(
                                source,
                                new QuarantineItemDispositionInfo(
                                    Disposition.MoveToQuarantine,
                                    threatId));
                            break;
                        case QuarantineFileOperationAddResult.FailureSourceLost:
                            throw new QuarantineException("failed to add the item to the quarantine " +
                                                          source);
                        // Leaves the switch and goes to the next loop pass with a new random
                        // folder name; nothing has been catalogued yet.
                        case QuarantineFileOperationAddResult.FailureDestExist:
                            quarantineId = CreateQuarantineId();
                            continue;
                        case QuarantineFileOperationAddResult.Success:
                            // Item has been successfully moved to the quarantine, do nothing
                            break;
                        default:
                            throw new NotImplementedException(
                                $"Unsupported QuarantineFileOperationAddResult.{quarantineResult} {source}");
                    }

                    // threatId must not already be a key: ImmutableDictionary.Add throws
                    // ArgumentException for an existing key with a different value, and that
                    // exception would leave Add after the file was already moved.
                    ApplyQuarantineChanges(x => x.Add(threatId, newItem));
                    // The lookup result is ignored; an unknown scanner just logs a null type.
                    _scannerCatalog.TryGetScanner(scannerId, out var scanner);

                    _logger.LogInformation(
                        "Added [{QuarantineItem}] to the quarantine [{ScannerType}]",
                        newItem,
                        scanner?.Type);

                    ItemsAdded.SafeInvoke(
                        this,
                        new QuarantineItemsAddEventArgs(
                            ImmutableList.Create(newItem),
                            scannerId));

                    return newItem;
                }
            }
            finally
            {
                // Runs on success and on every exception inside the try, including an exception
                // from an ItemAdding handler.
                if (!_activeAddOperations.TryRemove(source, out _))
                    // something went really wrong. The failure is fabulous!
                    _logger.LogError("failed to remove the path from the dictionary {Id}", source);
            }
        }

        /// <summary>
        /// Uses the file's name as the source path, which is also the key later used to look up
        /// dispositions in RemoveImpl and RevertImpl.
        /// </summary>
        public Task<QuarantineItem> Add(Guid scannerId, Guid threatId, AvFileInfo file,
            IReadOnlyCollection<AvMalwareInfo> threats)
        {
            return Add(scannerId, threatId, file, threats, file.Name);
        }

        /// <summary>
        /// Removes each id independently, so one failure does not stop the rest. Example: for three
        /// ids where one is unknown, ItemsRemoved carries two items and then an AggregateException
        /// with one KeyNotFoundException is thrown.
        /// </summary>
        public void Remove(IReadOnlyCollection<Guid> ids)
        {
            Check.NotEmpty(ids, nameof(ids));

            var removedItems = new List<QuarantineItem>(ids.Count);
            var exceptions = new List<Exception>();

            foreach (var id in ids)
                try
                {
                    removedItems.Add(RemoveImpl(id));
                }
                catch (Exception ex)
                {
                    exceptions.Add(ex);
                }

            // The event is raised before the exceptions are thrown, so listeners learn about the
            // successful removals even when the call fails.
            var removedItemsImmutable = removedItems.ToImmutableArray();
            if (removedItemsImmutable.Length > 0)
                ItemsRemoved.SafeInvoke(
                    this,
                    new QuarantineItemsRemoveEventArgs(removedItemsImmutable));

            if (exceptions.Count > 0)
                throw new AggregateException("Failed to remove some items from quarantine",
                    exceptions);
        }

        /// <summary>
        /// Same collect-then-report pattern as Remove: successful reverts are announced together,
        /// and failures are thrown afterwards as one AggregateException.
        /// </summary>
        public void Revert(IReadOnlyCollection<Guid> ids)
        {
            Check.NotEmpty(ids, nameof(ids));

            var revertedItems = new List<QuarantineRevertedItem>(ids.Count);
            var exceptions = new List<Exception>();

            foreach (var id in ids)
                try
                {
                    revertedItems.Add(RevertImpl(id));
                }
                catch (Exception ex)
                {
                    exceptions.Add(ex);
                }

            var revertedItemsImmutable = revertedItems.ToImmutableArray();
            if (revertedItemsImmutable.Length > 0)
                ItemsReverted.SafeInvoke(
                    this,
                    new QuarantineItemsRevertEventArgs(revertedItemsImmutable));

            if (exceptions.Count > 0)
                throw new AggregateException("Failed to revert some items", exceptions);
        }

        /// <summary>
        /// Blocks every catalogue change until the returned handle is disposed, and waits for
        /// mutations already in progress to finish. ReaderWriterLockSlim locks belong to the
        /// entering thread, so the handle must be disposed on the thread that called this.
        /// </summary>
        public IDisposable BlockMutation()
        {
            _dataLock.EnterWriteLock();
            var disposed = false;
            var lockObject = new object();
            // The flag under a private lock makes a second Dispose a no-op instead of a second
            // ExitWriteLock.
            return Disposable.Create(() =>
            {
                lock (lockObject)
                {
                    if (disposed) return;
                    disposed = true;

                    _dataLock.ExitWriteLock();
                }
            });
        }

        /// <summary>
        /// Reports whether the path has an unfinished disposition and, if so, queues another
        /// attempt to complete it, so each check may also trigger a retry.
        /// </summary>
        public bool HasDisposition(string path)
        {
            // Dispositions are looked up here in Win32 long-path form.
            path = LongPathHelper.GetWin32LongPath(path);
            if (_dispositionManager.TryGetDisposition(path, out _))
            {
                _taskQueue.WithOperationName("DispositionValidate")
                    .Enqueue(() => InitializeQuarantineItem(path));
                return true;
            }

            return false;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Lock-free update: applies change to a read snapshot and publishes it only if no other
        /// thread replaced the reference in the meantime; otherwise it retries. change may run more
        /// than once, so it must not have side effects.
        /// </summary>
        private static (T, T) ApplyChange<T>(ref T location, Func<T, T> change) where T : class
        {
            T previous, updated, current;
            do
            {
                previous = location;
                updated = change(previous);
                current = Interlocked.CompareExchange(ref location, updated, previous);
            } while (current != previous);

            // After the loop, current equals previous, so the pair is (old value, new value).
            // Example: adding one entry to a dictionary of 2 gives (the 2-entry dictionary, the
            // 3-entry dictionary).
            return (current, updated);
        }

        private static Guid CreateQuarantineId()
        {
            return Guid.NewGuid();
        }

        /// <summary>
        /// Single entry point for catalogue mutations: the read lock lets mutators run concurrently
        /// with each other but not with BlockMutation. The default no-recursion policy also means a
        /// thread that holds the BlockMutation lock cannot mutate through here.
        /// </summary>
        private (IImmutableDictionary<Guid, QuarantineItem>, IImmutableDictionary<Guid, QuarantineItem>
            ) ApplyQuarantineChanges(Func<IImmutableDictionary<Guid, QuarantineItem>,
                IImmutableDictionary<Guid, QuarantineItem>> change)
        {
            _dataLock.EnterReadLock();

            try
            {
                var result = ApplyChange(ref _items, change);
                // Requested inside the lock, after the new snapshot has been published, so the
                // save cannot miss this change.
                _saveTaskRunner.Run();

                return result;
            }
            finally
            {
                _dataLock.ExitReadLock();
            }
        }

        /// <summary>
        /// Assigns the reference directly, without ApplyChange or a save; it is meant to run from
        /// Initialize before any other operation.
        /// </summary>
        private void Load()
        {
            _items = _quarantineStorage.Load();
        }

        private void Save()
        {
            _quarantineStorage.Save(_items);
        }

        /// <summary>
        /// Removes one item and deletes its file, returning the removed item. It spins while
        /// another operation holds the item's claim, and throws KeyNotFoundException when the id is
        /// absent, including when a concurrent operation removed it first.
        /// </summary>
        private QuarantineItem RemoveImpl(Guid id)
        {
            var spinner = new SpinWait();
            while (true)
            {
                if (!_items.TryGetValue(id, out var item))
                    throw new KeyNotFoundException($"Item with key {id} does not exist");

                // The claim is taken only after the lookup, so the item may vanish in between; the
                // re-check below catches that, and the continue leads back to the
                // KeyNotFoundException.
                if (!_activeItemOperation.TryAdd(id, QuarantineItemOperation.Remove))
                {
                    spinner.SpinOnce();
                    continue;
                }

                try
                {
                    // item could be removed from _items until entering _activeItemOperation
                    // check it again in such a case
                    if (!_items.ContainsKey(id))
                        continue;

                    // Dispositions are keyed by the source path, which here is taken from the
                    // item's file name.
                    var itemName = item.File.Name;
                    if (_dispositionManager.TryGetDisposition(itemName, out var disposition))
                    {
                        _logger.LogDebug("disposition [{Disposition}] is defined for [{Item}]",
                            disposition,
                            item);
                        switch (disposition.Disposition)
                        {
                            // A pending move means the file is still at its source path, so that
                            // path is deleted instead of the quarantined path.
                            case Disposition.MoveToQuarantine:
                                var quarantineResult =
                                    _quarantineFileOperations.RemoveFile(itemName);
                                switch (quarantineResult)
                                {
                                    case QuarantineFileOperationRemoveResult.Success:
                                        _dispositionManager.RemoveDisposition(itemName);
                                        break;
                                    // Switching the disposition to Remove lets
                                    // InitializeQuarantineItem retry the deletion later, while the
                                    // item itself still leaves the catalogue below.
                                    case QuarantineFileOperationRemoveResult.Failure:
                                        // file deletion failed, update disposition and leave it
                                        _dispositionManager.UpdateDisposition(
                                            itemName,
                                            new QuarantineItemDispositionInfo(Disposition.Remove,
                                                disposition.QuarantineItemId),
                                            disposition);
                                        break;
                                    default:
                                        throw new NotImplementedException(
                                            $"Unsupported QuarantineFileOperationRemoveResult.{quarantineResult} for {itemName}");
                                }

                                break;
                            default:
                                throw new InvalidOperationException(
                                    $"Disposition: {disposition.Disposition}; item: {itemName}");
                        }
                    }
                    else
                    {
                        // Normal case: the file is at its quarantined path.
                        var quarantinePath = item.QuarantinedPath;
                        _logger.LogDebug("no disposition is specified for: [{Item}]", item);

                        var quarantineResult = _quarantineFileOperations.RemoveFile(quarantinePath);
                        // A Failure result is only logged and the item is still removed from the
                        // catalogue; any other non-success result throws and keeps the item.
                        if (quarantineResult != QuarantineFileOperationRemoveResult.Success)
                            if (quarantineResult == QuarantineFileOperationRemoveResult.Failure)
                                _logger.LogError(
                                    "leaving an item with undetermined status [{Path}]",
                                    quarantinePath);
                            else
                                throw new NotImplementedException(
                                    $"Unsupported QuarantineFileOperationRemoveResult.{quarantineResult} for quarantinedPath: [{quarantinePath}]");
                    }

                    ApplyQuarantineChanges(x => x.Remove(id));

                    _logger.LogInformation(
                        "removed [{Item}] from the quarantine",
                        item);

                    return item;
                }
                finally
                {
                    // Releases the claim on every exit, including the continue inside the try
                    // block.
                    RemoveItemEntry(id);
                }
            }
        }

        /// <summary>
        /// Restores one item to its original location and returns it. ItemReverting is raised once
        /// the item is claimed, and ItemRevertFailed is raised before any exception inside the
        /// inner try is rethrown.
        /// </summary>
        private QuarantineRevertedItem RevertImpl(Guid id)
        {
            var spinner = new SpinWait();
            while (true)
            {
                if (!_items.TryGetValue(id, out var item))
                    throw new KeyNotFoundException($"Item with key {id} does not exist");

                if (!_activeItemOperation.TryAdd(id, QuarantineItemOperation.Revert))
                {
                    spinner.SpinOnce();
                    continue;
                }

                try
                {
                    // item could be removed from _items until entering _activeItemOperation
                    //check it again in such a case
                    if (!_items.ContainsKey(id))
                        continue;

                    // The original file name is the target path for RevertFile below.
                    var revertedItem = new QuarantineRevertedItem(item, item.File.Name);
                    var remEvACtxEventArgs = new QuarantineItemRevertEventArgs(revertedItem);
                    ItemReverting.SafeInvoke(this, remEvACtxEventArgs);
                    try
                    {
                        var itemName = item.File.Name;
                        if (_dispositionManager.TryGetDisposition(itemName, out var disposition))
                        {
                            _logger.LogDebug(
                                "disposition [{Disposition}] is defined for [{Item}]",
                                disposition,
                                item);
                            switch (disposition.Disposition)
                            {
                                // A pending move means the file never left its source, so
                                // reverting only drops the disposition and never calls RevertFile.
                                case Disposition.MoveToQuarantine:
                                    _dispositionManager.RemoveDisposition(itemName);
                                    break;
                                default:
                                    throw new InvalidOperationException(
                                        $"Invalid disposition.Disposition.{disposition.Disposition}");
                            }
                        }
                        else
                        {
                            _logger.LogDebug("no disposition is specified for [{Item}]", item);
                            // Moves the file from its quarantined path back to item.File.Name;
                            // unlike RemoveImpl, a Failure here throws and keeps the item in the
                            // catalogue.
                            var quarantineResult = _quarantineFileOperations.RevertFile(
                                item.QuarantinedPath,
                                item.File.Name);
                            if (quarantineResult != QuarantineFileOperationRevertResult.Success)
                                if (quarantineResult ==
                                    QuarantineFileOperationRevertResult.Failure)
                                    throw new QuarantineException("Failed to revert the file " +
                                                                  itemName);
                                else
                                    throw new NotImplementedException(
                                        $"Unsupported quarantineResult.{quarantineResult} for {itemName}");
                        }

                        ApplyQuarantineChanges(x => x.Remove(id));
                        _logger.LogInformation("reverted [{Item}] from the quarantine", item);

                        return revertedItem;
                    }
                    catch
                    {
                        // Covers every exception from the try block, including the
                        // InvalidOperationException for unexpected dispositions, so listeners that
                        // saw ItemReverting always get a matching completion or failure signal.
                        ItemRevertFailed.SafeInvoke(this, remEvACtxEventArgs);
                        throw;
                    }
                }
                finally
                {
                    RemoveItemEntry(id);
                }
            }
        }

        /// <summary>
        /// A missing entry means the claim was already released elsewhere; this is only logged, not
        /// thrown.
        /// </summary>
        private void RemoveItemEntry(Guid id)
        {
            if (!_activeItemOperation.TryRemove(id, out _))
                _logger.LogError("failed to remove the item from the dictionary {Id}", id);
        }

        /// <summary>
        /// Tries to finish the disposition recorded for a source path; the id here is that path,
        /// not a Guid. Any result other than a completed action or a lost source leaves the
        /// disposition in place for a later call.
        /// </summary>
        private void InitializeQuarantineItem(string id)
        {
            var spinner = new SpinWait();
            while (true)
            {
                // Re-read on every loop pass, because a Remove or Revert that held the claim may
                // have deleted or changed the disposition while this call was spinning.
                if (!_dispositionManager.TryGetDisposition(id, out var disposition))
                    // item has been removed
                    return;

                switch (disposition.Disposition)
                {
                    // Needs no item claim because it works only on the source path; on Failure the
                    // disposition stays for the next attempt.
                    case Disposition.Remove:
                        var removeResult = _quarantineFileOperations.RemoveFile(id);
                        switch (removeResult)
                        {
                            case QuarantineFileOperationRemoveResult.Success:
                                _dispositionManager.RemoveDisposition(id);
                                break;
                            case QuarantineFileOperationRemoveResult.Failure:
                                break;
                            default:
                                throw new NotImplementedException(
                                    $"Unsupported QuarantineFileOperationRemoveResult.{removeResult} {id}");
                        }

                        return;
                    // Claims the quarantine item's Guid so this retry cannot run alongside a
                    // Remove or Revert of the same item.
                    case Disposition.MoveToQuarantine:
                        if (!_activeItemOperation.TryAdd(
                            disposition.QuarantineItemId,
                            QuarantineItemOperation.Init))
                        {
                            spinner.SpinOnce();
                            continue;
                        }

                        try
                        {
                            // The item may have been removed or reverted since the disposition was
                            // read; then there is nothing to move.
                            if (!_items.TryGetValue(
                                disposition.QuarantineItemId,
                                out var qItem))
                                return;

                            var item = (id, qItem.QuarantinedPath);
                            var quarantineResult = _quarantineFileOperations.AddFile(
                                item.id,
                                item.QuarantinedPath);
                            switch (quarantineResult)
                            {
                                case QuarantineFileOperationAddResult.Success:
                                    break;
                                // The move failed again; the disposition stays so a later call can
                                // retry.
                                case QuarantineFileOperationAddResult.FailureMoveFailed:
                                    return;
                                // Nothing is left to move, so the disposition is dropped to stop
                                // further retries.
                                case QuarantineFileOperationAddResult.FailureSourceLost:
                                    _logger.LogError(
                                        "item added in quarantine folder but file has gone {Item} {QItem}",
                                        item.id,
                                        qItem);
                                    _dispositionManager.RemoveDisposition(item.id);
                                    return;
                                // Logged and left alone; unlike Add, no new folder name is tried
                                // here.
                                case QuarantineFileOperationAddResult.FailureDestExist:
                                    _logger.LogError(
                                        "quarantine folder already has a file with the same name {QuarantinedPath} {QItem}",
                                        item.QuarantinedPath,
                                        qItem);
                                    return;
                                default:
                                    throw new NotImplementedException(
                                        $"Unsupported QuarantineFileOperationAddResult.{quarantineResult} {item.id}");
                            }

                            // Reached only on Success, which completes the pending move.
                            _dispositionManager.RemoveDisposition(item.id);
                        }
                        finally
                        {
                            RemoveItemEntry(disposition.QuarantineItemId);
                        }

                        return;
                    default:
                        throw new NotImplementedException($"Unsupported disposition: {disposition}");
                }
            }
        } // InitializeQuarantineItem

        /// <summary>
        /// Checks each disposition against the freshly loaded catalogue and drops the ones it
        /// rejects before Initialize queues the rest. An unknown result throws and aborts
        /// Initialize.
        /// </summary>
        private void ValidateDispositions()
        {
            foreach (var currItem in _dispositionManager.Dispositions)
            {
                var result =
                    _dispositionIntegrityValidator.ValidateDisposition(
                        currItem.Key,
                        currItem.Value,
                        _items);

                switch (result)
                {
                    // The rejected dispositions point at an item or file state that cannot be
                    // completed; they are removed after logging an error.
                    case DispositionValidateResult.ErrorQuarantineItemNotFound:
                    case DispositionValidateResult.ErrorNoFileQuarantineCorrupted:
                        _logger.LogError(
                            "Invalid disposition result {DispositionValidateResult} for {Path}",
                            result,
                            currItem.Key);
                        _dispositionManager.RemoveDisposition(currItem.Key);
                        break;
                    // Also removed, but without an error log.
                    case DispositionValidateResult.ErrorNoFileQuarantineConsistent:
                        _dispositionManager.RemoveDisposition(currItem.Key);
                        break;
                    // The position of this label does not matter, because C# case labels are not
                    // order-dependent.
                    default:
                        throw new NotImplementedException(
                            $"Unsupported result.{result}");

                    case DispositionValidateResult.Success:
                        // No problems with Integrity
                        break;
                }
            }
        }

        #endregion

        #region Nested Types

        /// <summary>
        /// Stored as the value in _activeItemOperation; the shown code checks only whether a key is
        /// present, never the stored operation.
        /// </summary>
        private enum QuarantineItemOperation
        {
            Remove = 0,
            Revert = 1,
            Init = 2
        }

        #endregion
    } // QuarantineImpl
} // Av.Scanner.Quarantine
