/*
 * Holds each file passed to AddFile for the configured rescan delay, then raises RescanFile for it
 * once. Each pending file owns a one-shot timer stored in a concurrent dictionary keyed by the
 * item, so a file that is already waiting is not scheduled again. When a timer fires, its callback
 * removes the entry, raises the event and disposes the timer. A counter and a manual-reset event
 * track callbacks that are still running. Dispose marks the object disposed, stops every created
 * timer and blocks until running callbacks finish.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Common.Threading;
using Microsoft.Extensions.Logging;

namespace Calvotor.Aura.Scanner.OnAccessScan
{
    internal class OnAccessFileRescanner : IOnAccessFileRescanner
    {
        #region Constants

        /// <summary>
        /// Delay after which the pending-item count is read and logged.
        /// </summary>
        private static readonly TimeSpan ScannerInstancesCountCheckInterval = TimeSpan.FromSeconds(1);

        #endregion

        #region Fields

        private readonly ILogger _fileRescannerLogger;

        private readonly IOnAccessScanSettings _onAccessScanSettings;

        /// <summary>
        /// An entry lives from TryAdd in AddFile until its callback removes it; the Lazy means a
        /// concurrent AddFile that loses the TryAdd race never builds a timer.
        /// </summary>
        private readonly ConcurrentDictionary<FileScanItem, Lazy<Timer>> _rescanFileTimers;

        /// <summary>
        /// Orders the disposed flag against timer creation and against counter updates, so Dispose
        /// cannot miss a timer started after its snapshot.
        /// </summary>
        private readonly object _itemsGuard = new();
        private readonly object _disposeGuard = new();
        /// <summary>
        /// Set while no timer callback is running; it starts set so Dispose does not block when
        /// nothing has fired.
        /// </summary>
        private readonly ManualResetEventSlim _flushQueueEvent;
        private readonly TaskRunner _scannerInstancesCountChecker;

        private bool _isDisposed;

        private int _processingItemsCount;
        /// <summary>
        /// Last queue size logged; a new count is logged only when it differs from this.
        /// </summary>
        private int _scannerInstancesCount;

        private EventHandler<ValueEventArgs<FileScanItem>> _rescanFile;

        #endregion

        #region  Constructors

        public OnAccessFileRescanner(
            ILogger<OnAccessFileRescanner> logger,
            IOnAccessScanSettings settings)
        {
            _rescanFileTimers = new ConcurrentDictionary<FileScanItem, Lazy<Timer>>();

            Check.NotNull(logger, nameof(logger));
            Check.NotNull(settings, nameof(settings));

            _fileRescannerLogger = logger;
            _onAccessScanSettings = settings;
            _flushQueueEvent = new ManualResetEventSlim(true);

            _scannerInstancesCountChecker = new TaskRunner(ReportScannerInstancesCountMetric);
        }

        #endregion

        #region  Events

        public event EventHandler<ValueEventArgs<FileScanItem>> RescanFile
        {
            add => _rescanFile += value;

            remove => _rescanFile -= value;
        }

        #endregion

        #region  Public methods

        /// <summary>
        /// Repeat calls return at the flag check inside the locks.
        /// </summary>
        public void Dispose()
        {
            lock (_disposeGuard)
            {
                Timer[] fileRescannerTimers;
                lock (_itemsGuard)
                {
                    if (_isDisposed)
                    {
                        return;
                    }

                    _isDisposed = true;

                    // Only Lazy instances that were evaluated hold a started timer; unevaluated
                    // ones have nothing to stop.
                    fileRescannerTimers = _rescanFileTimers.Values
                        .Where(p => p.IsValueCreated)
                        .Select(p => p.Value)
                        .ToArray();
                }

                var timerEvents = new List<ManualResetEvent>(fileRescannerTimers.Length);

                foreach (var timer in fileRescannerTimers)
                {
                    var disposedTimerEvent = new ManualResetEvent(false);
                    // Returns false if the timer was already disposed, for example by its own
                    // callback; then no signal will come, so the handle is released at once
                    // instead of being awaited.
                    if (timer.Dispose(disposedTimerEvent))
                    {
                        timerEvents.Add(disposedTimerEvent);
                    }
                    else
                    {
                        disposedTimerEvent.Dispose();
                    }
                }

                // Blocks until each disposed timer's pending callbacks have completed.
                timerEvents.ForEach(p =>
                {
                    p.WaitOne();
                    p.Dispose();
                });

                // Covers callbacks whose entry had already left the dictionary before the
                // snapshot, which the timer waits above could not include.
                _flushQueueEvent.Wait();
                _flushQueueEvent.Dispose();

                _scannerInstancesCountChecker.Dispose();
            }
        }

        public void AddFile(FileScanItem item)
        {
            CheckDisposed();

            var fileRescanDelay = _onAccessScanSettings.RescanDelay;
            // An infinite period makes the timer fire once after the delay, passing the item as
            // state.
            var fileRescannerTimer = new Lazy<Timer>(
                () => new Timer(HandleRescanItem, item, fileRescanDelay, Timeout.InfiniteTimeSpan),
                LazyThreadSafetyMode.ExecutionAndPublication);

            // An item equal to one still pending is dropped, not rescheduled, so the original
            // delay stands.
            if (!_rescanFileTimers.TryAdd(item, fileRescannerTimer))
            {
                _fileRescannerLogger.LogDebug("File \"{FilePath}\" is already scanned", item);
                return;
            }

            lock (_itemsGuard)
            {
                // Checked again under the lock so that no timer starts after Dispose has taken its
                // snapshot.
                CheckDisposed();

                _fileRescannerLogger.LogDebug("Scheduling to rescan in {Delay} file \"{FilePath}\"...", fileRescanDelay, item);

                // Evaluating the Lazy creates and starts the timer.
                _ = fileRescannerTimer.Value;
            }

            LogScannerInstancesCount();
        }

        #endregion

        #region  Private methods

        private void HandleRescanItem(object e)
        {
            lock (_itemsGuard)
            {
                // The first concurrent callback resets the flush event and the last one sets it
                // again: counts 0→1 reset, 1→2 and 2→1 leave it alone, 1→0 sets it. The lock
                // orders these steps against Dispose.
                if (Interlocked.Increment(ref _processingItemsCount) == 1)
                {
                    _flushQueueEvent.Reset();
                }
            }

            try
            {
                var item = (FileScanItem) e;

                // The entry is removed before the event is raised, so the same file can be added
                // again during or after the handlers.
                if (!_rescanFileTimers.TryRemove(item, out var fileRescannerTimer))
                {
                    _fileRescannerLogger.LogError("Cannot remove file \"{FilePath}\" from the queue", item);
                    return;
                }

                _fileRescannerLogger.LogDebug("Re-sending file \"{FilePath}\" for scan...", item);

                _rescanFile.SafeInvoke(this, ValueEventArgs.Create(item));

                // The timer is disposed here, inside its own callback, which is why Dispose can
                // find it already disposed.
                fileRescannerTimer.Value.Dispose();
            }
            finally
            {
                lock (_itemsGuard)
                {
                    if (Interlocked.Decrement(ref _processingItemsCount) == 0)
                    {
                        _flushQueueEvent.Set();
                    }
                }
            }
        }

        /// <summary>
        /// The count report is skipped entirely unless debug logging is on.
        /// </summary>
        private void LogScannerInstancesCount()
        {
            if (_fileRescannerLogger.IsEnabled(LogLevel.Debug))
            {
                _ = _scannerInstancesCountChecker.Run();
            }
        }

        /// <summary>
        /// Reads the dictionary size one interval after being started and logs it only if it
        /// changed since the last report.
        /// </summary>
        private async Task ReportScannerInstancesCountMetric()
        {
            await Task.Delay(ScannerInstancesCountCheckInterval).ConfigureAwait(false);

            var rescannerInstancesCount = _rescanFileTimers.Count;
            if (_scannerInstancesCount != rescannerInstancesCount)
            {
                _scannerInstancesCount = rescannerInstancesCount;
                _fileRescannerLogger.LogDebug("There are {ItemsCountInTheQueue} items in the queue", rescannerInstancesCount);
            }
        }

        /// <summary>
        /// Throws ObjectDisposedException once Dispose has set the flag.
        /// </summary>
        private void CheckDisposed()
        {
            if (_isDisposed)
            {
                throw new ObjectDisposedException(typeof(OnAccessFileRescanner).Name);
            }
        }

        #endregion
    }
}
