/*
 * Coordinates concurrent scan requests for the same file item so that immediate and deferred scans
 * share one task, and each item moves through a fixed sequence of states. An item enters as
 * Starting (immediate) or Deferred. A deferred item then either moves to Scanning or is taken over
 * as Starting by an immediate request. Ending the scan moves the item to Finishing and completes a
 * TaskCompletionSource that every caller shares. A successful result is mapped back to its item,
 * moved to ResultHandling by TryStartScanResultHandling and removed by Clear, while an exception
 * skips result handling and removes the item at once. The three dictionaries change only through
 * atomic TryAdd, TryUpdate and TryRemove calls, and callers spin while another thread is between
 * two steps.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;

using Foundation.Annotations;

using Microsoft.Extensions.Logging;

namespace Calvotor.Aura.Scanner.OnAccessScan
{
    internal partial class OnAccessScanModerator : IOnAccessScanModerator
    {
        private readonly ILogger _logger;

        /// <summary>
        /// Current lifecycle state per item; these atomic calls decide which thread owns each
        /// transition, and an item with no entry here is free to start a new scan.
        /// </summary>
        private readonly ConcurrentDictionary<FileScanItem, ScanState> _scanStates;
        /// <summary>
        /// Shared completion source per item plus a sequence number, present from registration
        /// until FinishScan so later callers can join a running or finished task; the number
        /// appears only in log messages.
        /// </summary>
        private readonly ConcurrentDictionary<FileScanItem, (TaskCompletionSource<FileScanResult> CompletionSource, long ScanId)> _scanRequests;
        /// <summary>
        /// Maps a successful result back to its item, so result handling and Clear can find the
        /// item from the result alone; lookups use the result's own equality.
        /// </summary>
        private readonly ConcurrentDictionary<FileScanResult, FileScanItem> _scanResultItems;

        /// <summary>
        /// Incremented atomically on each registration, so the first request gets 1.
        /// </summary>
        private long _lastScanId;

        public OnAccessScanModerator(ILogger<OnAccessScanModerator> logger)
        {
            _scanStates = new ConcurrentDictionary<FileScanItem, ScanState>();
            _scanRequests = new ConcurrentDictionary<FileScanItem, (TaskCompletionSource<FileScanResult>, long)>();
            _scanResultItems = new ConcurrentDictionary<FileScanResult, FileScanItem>();

            Check.NotNull(logger, nameof(logger));
            _logger = logger;
        }

        #region IOnAccessScanModerator

        /// <summary>
        /// Returns true when the caller now owns an immediate scan, either newly started or taken
        /// over from a deferred entry, and false when it joins a scan already under way. The loop
        /// retries when the item is in a state it cannot join, such as ResultHandling or Finished,
        /// or when another thread has set the state but not yet registered its request. A call on
        /// an item under result handling therefore waits until Clear removes it.
        /// </summary>
        public bool TryStartImmediate(
            FileScanItem item,
            out Task<FileScanResult> scanTask)
        {
            int attempts = 1;
            var spinWait = new SpinWait();

            while (true)
            {
                // Try to start scan immediately.
                if (_scanStates.TryAdd(item, ScanState.Starting))
                {
                    scanTask = StartScanRequest(item, nameof(TryStartImmediate));
                    return true;
                }

                ScanState scanState;

                // Check if item already deferred and move it to immediate scan.
                if (_scanStates.TryUpdate(item, ScanState.Starting, ScanState.Deferred))
                {
                    int innerAttempts = 1;
                    // The deferred entry's request is registered by TryAddDeferred just after its
                    // state is added, so this inner loop waits for that registration and reuses
                    // its task rather than creating a second one.
                    spinWait.Reset();

                    while (true)
                    {
                        // Await for corresponding mapping.
                        if (_scanRequests.TryGetValue(
                            item,
                            out (TaskCompletionSource<FileScanResult> CompletionSource, long ScanId) currentTaskRequest))
                        {
                            scanTask = currentTaskRequest.CompletionSource.Task;
                            return true;
                        }

                        innerAttempts++;
                        spinWait.SpinOnce();
                    }
                }

                // Check if item already scanning.
                if (_scanStates.TryGetValue(item, out scanState) &&
                    scanState is ScanState.Scanning or ScanState.Starting or ScanState.Finishing)
                {
                    // Return corresponding mapping.
                    if (_scanRequests.TryGetValue(
                        item,
                        out (TaskCompletionSource<FileScanResult> CompletionSource, long ScanId) currentTaskRequest))
                    {
                        // Joining an item in Finishing returns a task that may already be
                        // completed.
                        scanTask = currentTaskRequest.CompletionSource.Task;
                        return false;
                    }
                }

                // Reached when the state changed between the checks or the request is not yet
                // visible; SpinOnce yields the thread more as the retries grow.
                attempts++;
                spinWait.SpinOnce();
            }
        }

        /// <summary>
        /// Registers the item as Deferred if it has no state and returns true with a new task.
        /// Otherwise it returns false with the task of whatever request exists, in any state from
        /// Deferred through Finished. If a state exists but its request is not registered yet, or
        /// was just removed, it spins and retries.
        /// </summary>
        public bool TryAddDeferred(
            FileScanItem item,
            out Task<FileScanResult> scanTask)
        {
            int attempts = 1;
            var spinWait = new SpinWait();

            while (true)
            {
                // Try to add item to deferred queue.
                if (_scanStates.TryAdd(item, ScanState.Deferred))
                {
                    scanTask = StartScanRequest(item, nameof(TryAddDeferred));
                    return true;
                }

                // Check if item already scanning.
                if (_scanRequests.TryGetValue(item, out var currentTaskRequest))
                {
                    scanTask = currentTaskRequest.CompletionSource.Task;
                    return false;
                }

                attempts++;
                spinWait.SpinOnce();
            }
        }

        /// <summary>
        /// Succeeds only while the item is still Deferred. It returns false once an immediate
        /// request has taken the item over as Starting, and EndDeferred would then throw because
        /// the state is not Scanning.
        /// </summary>
        public bool TryStartDeferred(FileScanItem item)
        {
            return _scanStates.TryUpdate(item, ScanState.Scanning, ScanState.Deferred);
        }

        /// <summary>
        /// The scan must still be in Starting; any other state throws InvalidOperationException.
        /// </summary>
        public void EndImmediate(FileScanItem item, FileScanResult scanResult)
        {
            EndScan(item, scanResult, ScanState.Starting, nameof(EndImmediate));
        }

        public void EndImmediate(FileScanItem item, Exception exception)
        {
            EndScan(item, exception, ScanState.Starting, nameof(EndImmediate));
        }

        /// <summary>
        /// Expects the Scanning state set by TryStartDeferred.
        /// </summary>
        public void EndDeferred(FileScanItem item, FileScanResult scanResult)
        {
            EndScan(item, scanResult, ScanState.Scanning, nameof(EndDeferred));
        }

        public void EndDeferred(FileScanItem item, Exception exception)
        {
            EndScan(item, exception, ScanState.Scanning, nameof(EndDeferred));
        }

        /// <summary>
        /// Returns true only for the one caller that moves the item from Finishing to
        /// ResultHandling. An unknown result, the result of a failed scan (never mapped), or a
        /// repeated call returns false.
        /// </summary>
        public bool TryStartScanResultHandling(FileScanResult scanResult)
        {
            if (!_scanResultItems.TryGetValue(scanResult, out var item))
            {
                return false;
            }

            if (_scanStates.TryUpdate(item, ScanState.ResultHandling, ScanState.Finishing))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Creates the shared completion source for an item whose state the caller has just added.
        /// A request already present for the item means the maps disagree, so it logs and throws.
        /// </summary>
        private Task<FileScanResult> RegisterScanRequest(
            FileScanItem item,
            string source)
        {
            var taskCompletionSource = new TaskCompletionSource<FileScanResult>();
            long newRequestScanId = Interlocked.Increment(ref _lastScanId);

            if (!_scanRequests.TryAdd(item, (taskCompletionSource, newRequestScanId)))
            {
                _logger.LogError(
                    "Wrong map state in {Source}, newScanResult: {NewRequestScanId}, item: {Item}",
                    source,
                    newRequestScanId,
                    item);
                throw new InvalidOperationException($"Wrong map state in {source}, newScanResult: {newRequestScanId}, item: {item}.");
            }

            return taskCompletionSource.Task;
        }

        private Task<FileScanResult> StartScanRequest(
            FileScanItem item,
            string source)
        {
            try
            {
                return RegisterScanRequest(item, source);
            }
            catch (InvalidOperationException)
            {
                // Undoes the state added by the caller, so the item is not left with a state but
                // no request, which would keep the Try methods spinning on it.
                _scanStates.TryRemove(item, out _);
                throw;
            }
        }

        /// <summary>
        /// Expected order: state to Finishing, map the result back to the item, then complete the
        /// shared task. The mapping stays until Clear so that late joiners still get the completed
        /// task.
        /// </summary>
        private void EndScan(
            FileScanItem item,
            FileScanResult scanResult,
            ScanState expectedInitialScanState,
            string source)
        {
            // Only the thread whose expected state still matches moves the item to Finishing, so a
            // second end call for the same scan throws here.
            if (!_scanStates.TryUpdate(item, ScanState.Finishing, expectedInitialScanState))
            {
                _logger.LogError(
                    "Wrong map state in {Source}, item: {Item}",
                    source,
                    item);
                throw new InvalidOperationException($"Wrong map state in {source}, item: {item}.");
            }

            // Get corresponding mapping.
            if (!_scanRequests.TryGetValue(
                item,
                out (TaskCompletionSource<FileScanResult> CompletionSource, long ScanId) currentTaskRequest))
            {
                _logger.LogError(
                    "Wrong map state in {Source}, scan item mapping is broken, item: {Item}",
                    source,
                    item);
                throw new InvalidOperationException($"Wrong map state in {source}, scan item mapping is broken, item: {item}.");
            }

            // Add map required to start result handling; added before the result is set, so a
            // waiter that goes on to handle the result finds it.
            if (!_scanResultItems.TryAdd(scanResult, item))
            {
                _logger.LogError(
                    "Wrong map state in {Source}, already added scan result found now, scan state: {CurrentTaskRequestValue}, item: {Item}",
                    source,
                    currentTaskRequest.ScanId,
                    item);
                throw new InvalidOperationException(
                    $"Wrong map state in {source}, already added scan result found now, scan state: {currentTaskRequest.ScanId}, item: {item}.");
            }

            // Set result to another thread waiting for corresponding mapping.
            if (!currentTaskRequest.CompletionSource.TrySetResult(scanResult))
            {
                _logger.LogError(
                    "Wrong map state in {Source}, await attempt with stale mapping for the file, scan state: {CurrentTaskRequestValue}, item: {Item}",
                    source,
                    currentTaskRequest.ScanId,
                    item);
                throw new InvalidOperationException(
                    $"Wrong map state in {source}, await attempt with stale mapping for the file, scan state: {currentTaskRequest.ScanId}, item: {item}.");
            }
        }

        /// <summary>
        /// Failure path with the same move to Finishing, but the task receives the exception. With
        /// no result to handle, the item goes straight through FinishScan, so once this returns a
        /// new scan of the item can start.
        /// </summary>
        private void EndScan(
            FileScanItem item,
            Exception exception,
            ScanState expectedInitialScanState,
            string source)
        {
            if (!_scanStates.TryUpdate(item, ScanState.Finishing, expectedInitialScanState))
            {
                _logger.LogError("Wrong map state in {Source}, item: {Item}", source, item);
                throw new InvalidOperationException($"Wrong map state in {source}, item: {item}.");
            }

            // Get corresponding mapping.
            if (!_scanRequests.TryGetValue(
                item,
                out (TaskCompletionSource<FileScanResult> CompletionSource, long ScanId) currentTaskRequest))
            {
                _logger.LogError(
                    "Wrong map state in {Source}, scan item mapping is broken, item: {Item}",
                    source,
                    item);
                throw new InvalidOperationException($"Wrong map state in {source}, scan item mapping is broken, item: {item}.");
            }

            // Set result to another thread waiting for corresponding mapping.
            if (!currentTaskRequest.CompletionSource.TrySetException(exception))
            {
                _logger.LogError(
                    "Wrong map state in {Source}, await attempt with stale mapping for the file, scan state: {TaskRequestValue}, item: {Item}",
                    source,
                    currentTaskRequest.ScanId,
                    item);
                throw new InvalidOperationException(
                    $"Wrong map state in {source}, await attempt with stale mapping for the file, scan state: {currentTaskRequest.ScanId}, item: {item}.");
            }

            // Set Finished state artificially, because result handling for errors is not required.
            FinishScan(item, ScanState.Finishing);
        }

        /// <summary>
        /// Removes the result mapping, then the item's request and state. The item must be in
        /// ResultHandling, so a result whose handling was never started makes FinishScan throw
        /// after the mapping is already gone.
        /// </summary>
        public void Clear(FileScanResult scanResult)
        {
            if (!_scanResultItems.TryRemove(scanResult, out var item))
            {
                _logger.LogError("Wrong map state in Clear, scanResult: {ScanResult}", scanResult);
                throw new InvalidOperationException($"Wrong map state in Clear, scanResult: {scanResult}.");
            }

            FinishScan(item, ScanState.ResultHandling);
        }

        /// <summary>
        /// Moves the item to Finished, removes its request, and removes its state last. Keeping the
        /// state until the end makes TryStartImmediate spin instead of starting a new scan while
        /// the old request is still being removed.
        /// </summary>
        private void FinishScan(FileScanItem item, ScanState expectedPreviousScanState)
        {
            if (!_scanStates.TryUpdate(item, ScanState.Finished, expectedPreviousScanState))
            {
                _logger.LogError("Wrong map state in Clear, item: {Item}", item);
                throw new InvalidOperationException($"Wrong map state in Clear, item: {item}.");
            }

            // Remove corresponding mapping.
            if (!_scanRequests.TryRemove(
                item,
                out (TaskCompletionSource<FileScanResult> CompletionSource, long ScanId) currentTaskRequest))
            {
                _logger.LogError(
                    "Wrong map state in Clear, scan item mapping is broken, item: {Item}",
                    item);
                throw new InvalidOperationException($"Wrong map state in Clear, scan item mapping is broken, item: {item}.");
            }

            // Remove the scan state of the item.
            if (!_scanStates.TryRemove(item, out _))
            {
                _logger.LogError(
                    "Wrong map state in Clear, new request was not deferred like expected, scanState: {CurrentTaskRequestValue}, item: {Item}",
                    currentTaskRequest.ScanId,
                    item);
                throw new InvalidOperationException(
                    $"Wrong map state in Clear, new request was not deferred like expected, scanState: {currentTaskRequest.ScanId}, item: {item}.");
            }
        }

        /// <summary>
        /// Drops every entry in all three maps; tasks still pending are neither completed nor
        /// cancelled here.
        /// </summary>
        public void ClearAll()
        {
            _logger.LogTrace("ClearAll");

            _scanResultItems.Clear();
            _scanRequests.Clear();
            _scanStates.Clear();
        }

        /// <summary>
        /// The Conditional attribute keeps calls to this method only in builds that define
        /// VERBOSE_LOGGING.
        /// </summary>
        [Conditional("VERBOSE_LOGGING")]
        private void Log(string messageTemplate, params object[] args)
        {
            _logger.LogDebug(messageTemplate, args);
        }

        #endregion
    }
}
