/*
 * Batches event records and sends them to a backend, keeping a persisted copy so that records not
 * yet delivered can be reloaded. Track appends to an in-memory linked list, and Track, FlushAsync
 * and Initialize each call Run on a TaskRunner built around ProcessAsync. ProcessAsync waits for
 * Initialize's load to finish, then sends full batches, or every remaining record while a flush is
 * pending, and removes each batch once it is delivered or refused. The list is saved to storage
 * before the first batch and after each batch is removed. Dispose waits for initialization before
 * disposing the runner.
 */
using Foundation.Annotations;
using Foundation.Common.Threading;
using Foundation.Composition;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Threading.Tasks;

namespace Foundation.Tracking.Abstraction
{
    /// <summary>
    /// BatchSize is read under the list lock on every loop pass, so a derived class may change it
    /// between batches, but it must stay positive.
    /// </summary>
    public abstract class EventRecordTrackerBase : IEventRecordTracker,
                                                   IInitializable,
                                                   IDisposable,
                                                   IAsyncDisposable
    {
        private readonly ILogger _logger;
        private readonly IBackendApi _backendApi;
        private readonly IEventRecordStorage _recordsStorage;
        /// <summary>
        /// Ordered queue of pending records, shared by Track, loading, processing and saving, and
        /// guarded by locking on the list itself.
        /// </summary>
        private readonly LinkedList<EventRecord> _records;
        /// <summary>
        /// Flush requests waiting on the next processing run. Each run takes a snapshot of them, so
        /// a request added during a run waits for the following run.
        /// </summary>
        private readonly List<TaskCompletionSource<object>> _flushPromises;
        private readonly TaskRunner _taskRunner;
        /// <summary>
        /// Completed once loading ends, whether or not it succeeded. Processing and disposal wait
        /// on it so they never run before stored records are in the list.
        /// </summary>
        private readonly TaskCompletionSource<object> _initialized;
        private bool _disposed;

        protected abstract int BatchSize { get; }

        protected EventRecordTrackerBase(ILogger<EventRecordTrackerBase> logger,
                                         IBackendApi backendApi,
                                         IEventRecordStorage recordsStorage)
        {
            _records = new LinkedList<EventRecord>();
            _flushPromises = new List<TaskCompletionSource<object>>();
            _initialized = new TaskCompletionSource<object>();

            Check.NotNull(logger, nameof(logger));
            Check.NotNull(backendApi, nameof(backendApi));
            Check.NotNull(recordsStorage, nameof(recordsStorage));

            _logger = logger;
            _backendApi = backendApi;
            _recordsStorage = recordsStorage;
            _taskRunner = new TaskRunner(ProcessAsync);
        }

        public void Initialize()
        {
            // Loading runs on the thread pool, so this returns before stored records are read.
            Task.Run(LoadAndStart);

            void LoadAndStart()
            {
                try
                {
                    LoadRecords();
                }
                finally
                {
                    // Set in finally so that a failed load still releases processing and disposal.
                    // The load's exception then skips the Run call below.
                    _initialized.SetResult(null!);
                }

                _taskRunner.Run();
            }
        }

        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    // Blocks until loading ends, so Initialize must have been called or this wait
                    // never ends.
                    _initialized.Task.GetAwaiter().GetResult();
                    _taskRunner.Dispose();
                }

                _disposed = true;
            }
        }

        public async ValueTask DisposeAsync()
        {
            await DisposeAsyncCore()
                .ConfigureAwait(continueOnCapturedContext: false);

            GC.SuppressFinalize(this);
        }

        protected virtual async ValueTask DisposeAsyncCore()
        {
            if (!_disposed)
            {
                await _initialized.Task
                    .ConfigureAwait(continueOnCapturedContext: false);

                await _taskRunner.DisposeAsync()
                    .ConfigureAwait(continueOnCapturedContext: false);

                _disposed = true;
            }
        }

        public void Track(EventRecord record)
        {
            Check.NotNull(record, nameof(record));

            lock (_records)
                _records.AddLast(record);

            _taskRunner.Run();
        }

        /// <summary>
        /// Records tracked before initialization ends are held here until the stored ones are
        /// loaded ahead of them.
        /// </summary>
        private async Task ProcessAsync()
        {
            await _initialized.Task
                .ConfigureAwait(continueOnCapturedContext: false);

            List<TaskCompletionSource<object>> flushedPromises;
            lock (_flushPromises)
            {
                flushedPromises = new List<TaskCompletionSource<object>>(_flushPromises);
                _flushPromises.Clear();
            }

            try
            {
                // Persists records tracked since the last save before any send is attempted.
                SaveRecords();

                while (true)
                {
                    List<LinkedListNode<EventRecord>> nodes = new List<LinkedListNode<EventRecord>>();

                    lock (_records)
                    {
                        int batchSize = BatchSize;
                        if (batchSize <= 0)
                            throw new InvalidOperationException("batchSize must be positive value.");
                        // Without a pending flush, a partial batch stays queued. For example, with
                        // BatchSize 10 and 25 records, two batches of 10 are sent and 5 remain.
                        // With a flush pending, those 5 are sent too, and the next pass finds no
                        // nodes and stops.
                        if (flushedPromises.Count == 0 && _records.Count < batchSize)
                            break;

                        // Nodes are collected under the lock but stay in the list until the send
                        // succeeds, so records tracked meanwhile are added after them and a send
                        // that fails for a reason other than the backend's refusal leaves the batch
                        // in place for the next run.
                        for (LinkedListNode<EventRecord>? current = _records.First; nodes.Count < batchSize && current is not null; current = current.Next)
                            nodes.Add(current);
                    }

                    if (nodes.Count == 0)
                        break;

                    EventRecord[] records = nodes.Select(p => p.Value).ToArray();
                    try
                    {
                        // A BackendApiException here means the batch will not be accepted, so it
                        // is removed instead of retried, and waiting flushes fail with that
                        // exception.
                        _backendApi.CheckCanSendReport(records);
                    }
                    catch (BackendApiException ex)
                    {
                        _logger.LogDebug("Drop {Count} event record(s).", ex.Message);
                        RemoveRecords(nodes);
                        flushedPromises.ForEach(p => p.TrySetException(ex));
                        break;
                    }

                    try
                    {
                        await _backendApi.SendReportAsync(records)
                            .ConfigureAwait(continueOnCapturedContext: false);
                    }
                    catch (BackendApiException ex)
                    {
                        _logger.LogError(ex, "Drop {Count} event record(s) because {Reason}");
                        RemoveRecords(nodes);
                        flushedPromises.ForEach(p => p.TrySetException(ex));
                        break;
                    }
                    catch (Exception ex)
                    {
                        _logger.LogError(ex, "Retry {Count} event record(s) because {Reason}");
                        throw;
                    }

                    RemoveRecords(nodes);
                }
            }
            catch (Exception ex)
            {
                flushedPromises.ForEach(p => p.TrySetException(ex));
                throw;
            }
            finally
            {
                // TrySetResult has no effect on promises already faulted above, so only flushes
                // whose run finished without error complete successfully.
                flushedPromises.ForEach(p => p.TrySetResult(null!));
            }
        }

        public Task FlushAsync()
        {
            // Continuations run asynchronously so that code awaiting a flush does not run inline
            // on the processing task when the promise is completed.
            TaskCompletionSource<object> resultPromise = new TaskCompletionSource<object>(TaskCreationOptions.RunContinuationsAsynchronously);
            lock (_flushPromises)
                _flushPromises.Add(resultPromise);

            // Starts a run even when fewer than BatchSize records are queued, because the pending
            // flush forces partial batches out.
            _taskRunner.Run();

            return resultPromise.Task;
        }

        /// <summary>
        /// Removal by node stays correct although records may have been appended since the batch
        /// was taken. Saves after each batch so storage never holds records that were already
        /// delivered or dropped.
        /// </summary>
        private void RemoveRecords(List<LinkedListNode<EventRecord>> nodes)
        {
            lock (_records)
            {
                foreach (LinkedListNode<EventRecord> node in nodes)
                    _records.Remove(node);
            }

            SaveRecords();
        }

        private void SaveRecords()
        {
            // Passes the method rather than a snapshot, so the items are built from the list
            // whenever storage calls it.
            _recordsStorage.Save(GetStorageItems);
        }

        private void LoadRecords()
        {
            EventRecord[] items = _recordsStorage.Load()
                .Select(p => new EventRecord(p.Data, DateTimeOffset.FromUnixTimeMilliseconds(p.CreatedAtInUnixTimeMs)))
                .ToArray();

            if (items.Length == 0)
                return;

            // Loaded records are placed in their stored order before any records tracked before
            // the load finished. For example, stored A, B and tracked X give A, B, X.
            lock (_records)
            {
                LinkedListNode<EventRecord> prev = _records.AddFirst(items.First());
                foreach (EventRecord item in items.Skip(1))
                    prev = _records.AddAfter(prev, item);
            }
        }

        private IReadOnlyCollection<EventRecordStorageItem> GetStorageItems()
        {
            EventRecord[] records;

            // Copies the list under the lock so the conversion below runs without holding it.
            lock (_records)
                records = _records.ToArray();

            return records.Select(p => new EventRecordStorageItem(p.Data.ToArray(), p.CreatedAt.ToUnixTimeMilliseconds()))
                          .ToArray();
        }
    }
}
