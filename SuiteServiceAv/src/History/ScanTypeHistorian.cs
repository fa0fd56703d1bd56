/*
 * Keeps one scan type's history in memory, ordered by end time, and mirrors it to a persister.
 * Completed and Canceled events for that type add an entry and queue a persist on a private task
 * queue, and Initialize queues a load that merges in the stored entries. Deletions strip threats
 * from entries and also queue a persist. Every access to the set holds _stateLock, and persisting
 * also prunes entries older than ten seconds once the set is large enough.
 */
using Foundation.Annotations;
using Foundation.Common.Extensions;
using Foundation.Common.Threading;
using Foundation.Common.Time;
using Suite.Common.Av;
using Suite.Common.Av.Communication;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;

namespace Suite.Service.Av.History
{
    internal sealed class ScanTypeHistorian : IAsyncDisposable, IDisposable
    {
        /// <summary>
        /// Entries whose EndTime is at least this far in the past become removable when
        /// PersistState prunes.
        /// </summary>
        private static readonly TimeSpan HistoryOverflow = TimeSpan.FromSeconds(10);

        private readonly IScanEvents _scanEvents;
        private readonly ICalendarTimeService _calendarTimeService;
        private readonly IScanHistoryPersister _scanHistoryPersister;
        private readonly ScanType _scanType;
        private readonly object _stateLock;
        private readonly ITaskQueue _taskQueue;
        private readonly ITaskQueueOwnershipToken _queueOwnershipToken;

        /// <summary>
        /// Ordered only by EndTime, so a scan whose EndTime equals an existing entry's counts as a
        /// duplicate and is not added.
        /// </summary>
        private SortedSet<ScanInfo> _scanHistory;

        public ScanTypeHistorian(IScanEvents scanEvents, ICalendarTimeService calendarTimeService, IScanHistoryPersister scanHistoryPersister,
            ScanType scanType)
        {
            Check.NotNull(scanEvents, nameof(scanEvents));
            Check.NotNull(calendarTimeService, nameof(calendarTimeService));
            Check.NotNull(scanHistoryPersister, nameof(scanHistoryPersister));

            _scanEvents = scanEvents;
            _calendarTimeService = calendarTimeService;
            _scanHistoryPersister = scanHistoryPersister;
            _scanType = scanType;
            _scanHistory = new SortedSet<ScanInfo>(new ScanInfoComparer());

            _stateLock = new object();

            _taskQueue = TaskQueueFactory.CreateWithLogging("ScanHistorian", out _queueOwnershipToken);

            _scanEvents.Completed += HandleScanCompleted;
            _scanEvents.Canceled += HandleScanCompleted;
        }

        public void Initialize()
        {
            _taskQueue
                .WithOperationName(nameof(Initialize))
                .Enqueue(Load);
        }

        public async ValueTask DisposeAsync()
        {
            // Events are unhooked before the queue is released, so new scan events stop queuing
            // persists first.
            UnregisterEvents();

            await _queueOwnershipToken.DisposeAsync().ConfigureAwait(false);
        }

        public void Dispose()
        {
            UnregisterEvents();

            _queueOwnershipToken.Dispose();
        }

        public IEnumerable<ScanInfo> GetHistory(DateTimeOffset from)
        {
            lock (_stateLock)
            {
                // A from later than the current time makes GetViewBetween throw ArgumentException.
                SortedSet<ScanInfo> history = GetHistory(from, _calendarTimeService.GetCurrent());

                // The view is live over _scanHistory, so it is converted while the lock is still
                // held.
                return history.ToReadOnlyCollection(history.Count);
            }
        }

        public bool DeleteHistoryItems(IList<ThreatItemInfo> scanInfos)
        {
            lock (_stateLock)
            {
                foreach (ThreatItemInfo threatItem in scanInfos)
                {
                    // Scans are matched by start time rendered with the invariant culture, which
                    // drops the offset and the sub-second part, so 10:15:30.2 and 10:15:30.9 on
                    // the same date match. Only the first matching scan in EndTime order is
                    // searched.
                    ScanInfo scanInfo = _scanHistory.FirstOrDefault(x => x.StartTime.DateTime.ToString(CultureInfo.InvariantCulture) == threatItem.ScannerDate.DateTime.ToString(CultureInfo.InvariantCulture));
                    if (scanInfo == null)
                    {
                        continue;
                    }

                    // Threats are matched by the item's name and original location; only the first
                    // match per item is removed.
                    Suite.Common.Av.Threat threat = scanInfo.Threats.FirstOrDefault(x => x.Name == threatItem.Name && x.OriginalLocation == threatItem.Path);
                    if (threat != null)
                    {
                        scanInfo.Threats.Remove(threat);
                    }
                }

                // Zapisz zmiany do trwałego magazynu
                _taskQueue
                    .WithOperationName(nameof(ScanTypeHistorian))
                    .Enqueue(PersistState);
            }

            // true is returned whether or not anything matched, and the persist above is queued
            // either way.
            return true;
        }

        private void UnregisterEvents()
        {
            _scanEvents.Completed -= HandleScanCompleted;
            _scanEvents.Canceled -= HandleScanCompleted;
        }

        private void HandleScanCompleted(object sender, Foundation.Common.ValueEventArgs<ScanInfo> e)
        {
            // Every historian subscribes to the same events, so each one ignores scans of other
            // types.
            if (e.Value.ScanType != _scanType)
            {
                return;
            }

            lock (_stateLock)
            {
                _scanHistory.Add(e.Value);

                // Persisting runs later on the queue and takes the lock again, so the handler
                // returns without writing to storage.
                _taskQueue
                    .WithOperationName(nameof(ScanTypeHistorian))
                    .Enqueue(PersistState);
            }
        }

        private void PersistState()
        {
            lock (_stateLock)
            {
                // Pruning runs only at counts of 30, 40, 50 and so on, never at 20 or below.
                if (_scanHistory.Count > 20 && _scanHistory.Count % 10 == 0)
                {
                    DateTimeOffset boundary = _calendarTimeService.GetCurrent() - HistoryOverflow;
                    // Max is the entry with the latest EndTime, kept aside so that at least one
                    // entry survives pruning.
                    ScanInfo oldestScan = _scanHistory.Max;

                    // This is materialised before ExceptWith so the removal does not enumerate a
                    // live view of the set it is shrinking. For example, if all 30 entries ended
                    // over ten seconds ago, all are removed and the latest is then added back,
                    // leaving one.
                    ScanInfo[] olderScans = GetHistory(DateTimeOffset.MinValue, boundary).ToArray();
                    _scanHistory.ExceptWith(olderScans);

                    if (_scanHistory.Count == 0)
                    {
                        _scanHistory.Add(oldestScan);
                    }
                }

                _scanHistoryPersister.Persist(_scanHistory.ToReadOnlyCollection(_scanHistory.Count));
            }
        }

        private SortedSet<ScanInfo> GetHistory(DateTimeOffset from, DateTimeOffset to)
        {
            // Both bounds are inclusive sentinels that carry only EndTime, which is all the
            // comparer reads.
            return _scanHistory.GetViewBetween(new ScanInfo() { EndTime = from }, new ScanInfo() { EndTime = to });
        }

        private void Load()
        {
            lock (_stateLock)
            {
                // Stored entries with the same EndTime as ones already added by events are
                // skipped.
                _scanHistory.UnionWith(_scanHistoryPersister.Load());
            }
        }

        private sealed class ScanInfoComparer : IComparer<ScanInfo>
        {
            public int Compare(ScanInfo a, ScanInfo b)
            {
                if (a == b)
                {
                    return 0;
                }
                else if (a == null)
                {
                    return -1;
                }
                else if (b == null)
                {
                    return 1;
                }

                return a.EndTime.CompareTo(b.EndTime);
            }
        }
    }
}
