/*
 * Relays on-demand scan lifecycle notifications from an underlying scan source as this object's
 * own Started, Paused, Resumed, Completed and Canceled events, each carrying a ScanInfo record.
 * Initialize attaches the private handlers to the scan source and to quarantine additions, and
 * Dispose detaches them. No events flow until Initialize has been called. A single _scanInfo
 * field, guarded by _syncLock, holds the running scan: the start handler replaces it, on-demand
 * quarantine additions append threats to it, and completion or cancellation builds the final
 * record and clears it.
 */
using Calvotor.Abstractions.OnDemandScan;
using Calvotor.Abstractions.Quarantine;
using Calvotor.Abstractions.Scanner;
using Suite.Common.Av;
using System;
using System.Collections.Generic;
using System.Linq;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Common.Power;
using Foundation.Composition;

namespace Suite.Service.Av.Internal
{
    internal sealed class OnDemandScanEvents : IScanEvents, IOnDemandScanMetadataInternal, IOnDemandScanMetadata, IContainerScopeService, IDisposable
    {
        private readonly IOnDemandScanEvents _onDemandScanEvents;
        private readonly IQuarantineContents _quarantineContents;
        private readonly IQuarantine _quarantine;
        private readonly IScanContext _scanContext;
        private readonly IScannerCatalog _scannerCatalog;
        private readonly object _syncLock;

        /// <summary>
        /// The scan in progress, or null between scans. It is read and written only inside lock
        /// (_syncLock), so handlers arriving on different threads see one consistent value.
        /// </summary>
        private ScanInfo? _scanInfo;
        /// <summary>
        /// Each action's metadata starts as ScanActionMetadata.Empty and is replaced through its
        /// Set method. Only _startMetadata is copied into a ScanInfo, at scan start; the other
        /// three are exposed only through their properties.
        /// </summary>
        private ScanActionMetadata _startMetadata;
        private ScanActionMetadata _pauseMetadata;
        private ScanActionMetadata _resumeMetadata;
        private ScanActionMetadata _stopMetadata;

        public OnDemandScanEvents(
            IOnDemandScanEvents onDemandScanEvents,
            IQuarantineContents quarantineContents,
            IScanContext scanContext,
            IScannerCatalog scannerCatalog,
            IQuarantine quarantine)
        {
            _syncLock = new object();
            _startMetadata = ScanActionMetadata.Empty;
            _pauseMetadata = ScanActionMetadata.Empty;
            _resumeMetadata = ScanActionMetadata.Empty;
            _stopMetadata = ScanActionMetadata.Empty;

            Check.NotNull(onDemandScanEvents, nameof(onDemandScanEvents));
            Check.NotNull(quarantineContents, nameof(quarantineContents));
            Check.NotNull(scanContext, nameof(scanContext));
            Check.NotNull(scannerCatalog, nameof(scannerCatalog));

            _onDemandScanEvents = onDemandScanEvents;
            _quarantineContents = quarantineContents;
            _scanContext = scanContext;
            _scannerCatalog = scannerCatalog;
            _quarantine = quarantine;
        }

        public event EventHandler<ValueEventArgs<ScanInfo>>? Started;

        public event EventHandler<ValueEventArgs<ScanInfo>>? Paused;

        public event EventHandler<ValueEventArgs<ScanInfo>>? Resumed;

        public event EventHandler<ValueEventArgs<ScanInfo>>? Completed;

        public event EventHandler<ValueEventArgs<ScanInfo>>? Canceled;

        public ScanActionMetadata StartMetadata => _startMetadata;

        public ScanActionMetadata PauseMetadata => _pauseMetadata;

        public ScanActionMetadata ResumeMetadata => _resumeMetadata;

        public ScanActionMetadata StopMetadata => _stopMetadata;

        /// <summary>
        /// Without this call none of this class's events are raised. Calling it twice subscribes
        /// each handler twice, which doubles every notification.
        /// </summary>
        public void Initialize()
        {
            _onDemandScanEvents.Started += HandleScanStarted;
            _onDemandScanEvents.Completed += HandleScanCompleted;
            _onDemandScanEvents.Paused += HandleScanPaused;
            _onDemandScanEvents.Resumed += HandleScanResumed;
            _onDemandScanEvents.Canceled += HandleScanCanceled;
            _quarantineContents.ItemsAdded += HandleQuarantineContentsItemsAdded;
        }

        public void Dispose()
        {
            _onDemandScanEvents.Started -= HandleScanStarted;
            _onDemandScanEvents.Completed -= HandleScanCompleted;
            _onDemandScanEvents.Paused -= HandleScanPaused;
            _onDemandScanEvents.Resumed -= HandleScanResumed;
            _onDemandScanEvents.Canceled -= HandleScanCanceled;
            _quarantineContents.ItemsAdded -= HandleQuarantineContentsItemsAdded;
        }

        /// <summary>
        /// HandleScanStarted copies this value into the ScanInfo once. A value set after a scan has
        /// started therefore affects only later scans.
        /// </summary>
        public void SetStartMetadata(ScanActionMetadata metadata)
        {
            Check.NotNull(metadata, nameof(metadata));
            _startMetadata = metadata;
        }

        public void SetPauseMetadata(ScanActionMetadata metadata)
        {
            Check.NotNull(metadata, nameof(metadata));
            _pauseMetadata = metadata;
        }

        public void SetResumeMetadata(ScanActionMetadata metadata)
        {
            Check.NotNull(metadata, nameof(metadata));
            _resumeMetadata = metadata;
        }

        public void SetStopMetadata(ScanActionMetadata metadata)
        {
            Check.NotNull(metadata, nameof(metadata));
            _stopMetadata = metadata;
        }

        private void HandleQuarantineContentsItemsAdded(
            object? sender,
            QuarantineItemsAddEventArgs e)
        {
            // Only items attributed to a cataloged scanner of type OnDemand count toward this
            // scan. Items from unknown scanner ids or other scanner types are ignored.
            if (!_scannerCatalog.TryGetScanner(e.ScannerId, out var scanner) ||
                scanner.Type != ScannerType.OnDemand)
            {
                return;
            }

            lock (_syncLock)
            {
                // If items arrive before any Started event, a fresh ScanInfo is created to collect
                // them. A later start replaces that record.
                _scanInfo = QuarantineItemsDetected(
                    _scanInfo ?? new ScanInfo(),
                    e.Items);
            }
        }

        private void HandleScanStarted(
            object? sender,
            OnDemandScanStartedEventArgs e)
        {
            // If the context reports a scan type outside the four mapped values, this throws
            // ArgumentOutOfRangeException before any state changes.
            var scanType = GetScanType(_scanContext.ScanType);

            // ToArray copies the paths, so the record keeps the list as it was at start.
            // ActionMetadata takes the start metadata current at this moment.
            ScanInfo scanInfo = new ScanInfo
            {
                ScanType = scanType,
                StartTime = e.StartedAt,
                ScanPaths = e.Paths.ToArray(),
                ActionMetadata = _startMetadata
            };

            lock (_syncLock)
            {
                // Any earlier record is replaced without raising an event for it.
                _scanInfo = scanInfo;
            }

            // Raised outside the lock, so a slow subscriber does not hold up other handlers
            // waiting on _syncLock.
            Started.SafeInvoke(this, new ValueEventArgs<ScanInfo>(scanInfo));
        }

        private void HandleScanCompleted(
            object? sender,
            OnDemandScanDetailsEventArgs e)
        {
            ScanInfo scanInfo;
            lock (_syncLock)
            {
                if (_scanInfo is null)
                {
                    return;
                }

                // The with expression yields a copy carrying the end statistics and the result.
                // The Threats list is carried over by reference along with the other start fields.
                scanInfo = BuildCompleteScanInfo(_scanInfo, e) with
                {
                    Result = ScanResult.Completed
                };

                // Clearing the state makes a second Completed or Canceled for the same scan return
                // early at the null check.
                _scanInfo = null;
            }

            Completed.SafeInvoke(this, new ValueEventArgs<ScanInfo>(scanInfo));

            // Post-scan actions run only for scheduled scans, and only after subscribers have been
            // notified. Shutdown is requested first, so with both flags set the cleanup runs only
            // once Shutdown returns.
            if (_scanContext.IsScheduleScan)
            {
                if (_scanContext.ShutdownAfterScheduleScan)
                {
                    ShutdownHelper.Shutdown(true);
                }

                if (_scanContext.CleanThreatsAfterScan)
                {
                    // The null-conditional Count yields null when Items is null, and null > 0 is
                    // false. RemoveAll is therefore skipped for both a missing list and an empty
                    // one.
                    if (_quarantine.Items?.Count > 0)
                    {
                        _quarantine.RemoveAll();
                    }
                }
            }
        }

        private void HandleScanCanceled(
            object? sender,
            OnDemandScanDetailsEventArgs e)
        {
            ScanInfo scanInfo;
            lock (_syncLock)
            {
                if (_scanInfo is null)
                {
                    return;
                }

                scanInfo = BuildCompleteScanInfo(_scanInfo, e) with
                {
                    Result = ScanResult.Canceled
                };

                _scanInfo = null;
            }

            Canceled.SafeInvoke(this, new ValueEventArgs<ScanInfo>(scanInfo));
        }

        private void HandleScanPaused(
            object? sender,
            OnDemandScanPausedEventArgs e)
        {
            ScanInfo scanInfo;
            lock (_syncLock)
            {
                if (_scanInfo is null)
                {
                    return;
                }

                // Pause reports the record as it stands; no pause metadata or timestamp is added
                // to it.
                scanInfo = _scanInfo;
            }

            Paused.SafeInvoke(this, new ValueEventArgs<ScanInfo>(scanInfo));
        }

        private void HandleScanResumed(
            object? sender,
            OnDemandScanResumedEventArgs e)
        {
            ScanInfo scanInfo;
            lock (_syncLock)
            {
                if (_scanInfo is null)
                {
                    return;
                }

                scanInfo = _scanInfo;
            }

            Resumed.SafeInvoke(this, new ValueEventArgs<ScanInfo>(scanInfo));
        }

        /// <summary>
        /// Converts each added quarantine item into a threat marked Moved and appends it in place
        /// to the record's existing Threats list, returning the same instance. When Threats is
        /// null, the items are not recorded.
        /// </summary>
        private static ScanInfo QuarantineItemsDetected(
            ScanInfo scanInfo,
            IEnumerable<QuarantineItem> items)
        {
            IList<Suite.Common.Av.Threat>? threats = scanInfo.Threats;
            if (threats is not null)
            {
                foreach (var item in items)
                {
                    threats.Add(item.ToThreat(ThreatResolution.Moved));
                }
            }

            return scanInfo;
        }

        private ScanInfo BuildCompleteScanInfo(
            ScanInfo scanInfo,
            OnDemandScanDetailsEventArgs e)
        {
            GetScanType(_scanContext.ScanType);

            // Only end-of-scan fields change. For example, a scan that checked 1200 files and
            // found 3 threats yields FilesScannedCount 1200 and ThreatsFound 3, while StartTime,
            // ScanPaths and Threats stay from the start record.
            return scanInfo with
            {
                EndTime = e.FinishedAt,
                FilesScannedCount = e.Scanned,
                ThreatsFound = e.Threats,
                ElapsedTime = e.Duration
            };
        }

        /// <summary>
        /// Maps the context's scan type one-to-one onto the shared ScanType. Any other value throws
        /// rather than falling back to a default.
        /// </summary>
        private static ScanType GetScanType(OnDemandScanType scanType)
            => scanType switch
            {
                OnDemandScanType.Fast => ScanType.Fast,
                OnDemandScanType.Full => ScanType.Full,
                OnDemandScanType.Custom => ScanType.Custom,
                OnDemandScanType.Advanced => ScanType.Advanced,
                _ => throw new ArgumentOutOfRangeException(nameof(scanType), scanType, null)
            };
    }
}
