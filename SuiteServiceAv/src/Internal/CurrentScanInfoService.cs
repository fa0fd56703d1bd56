/*
 * Tracks the state of the current on-demand scan and the threats it has quarantined, and
 * republishes changes through two events. Initialize subscribes to the scan lifecycle events and
 * to the quarantine's add, remove and revert events, and Dispose detaches the same handlers. Scan
 * handlers replace the scan record with non-destructive `with` copies, and quarantine handlers
 * swap an immutable list. Both values live in one CurrentScansInfo instance guarded by a single
 * lock. The start time, accumulated pause time and paused flag feed the elapsed and estimated
 * times computed on each progress event.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Globalization;
using System.Linq;
using System.Threading;
using Foundation;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Composition;
using NLog;
using Suite.Common.Av.Communication;
using Calvotor.Abstractions.OnDemandScan;
using Calvotor.Abstractions.Quarantine;
using Suite.Service.Av;
using Calvotor.Abstractions.Scanner;

namespace Suite.Service.Av.Internal
{
    internal sealed class CurrentScanInfoService : ICurrentScanInfoService, IContainerScopeService, IDisposable
    {
        private static readonly ILogger Log;
        /// <summary>
        /// Lower bound for the elapsed time reported at completion, set to one second in the static
        /// constructor.
        /// </summary>
        private static readonly TimeSpan ScanDurationMinimum;
        private readonly IOnDemandScanEvents onDemandScanEvents;
        private readonly IOnDemandScanMetadata onDemandScanMetadata;
        private readonly IQuarantineContents quarantine;
        private readonly IScannerCatalog scannerCatalog;

        /// <summary>
        /// The property getters and most handlers take this lock around scanInfo; Monitor locks are
        /// reentrant, so HandleScanProgress can read CurrentScanInfo while already holding it.
        /// </summary>
        private readonly object locker;
        private bool isScanPaused;
        /// <summary>
        /// Total paused time in the current scan, grown on each resume and reset when a new scan
        /// starts; it is subtracted from wall-clock time to give active scan time.
        /// </summary>
        private TimeSpan pauseDuration;
        /// <summary>
        /// Set from the Started event and used as the origin for the elapsed and estimated times.
        /// </summary>
        private DateTimeOffset scanStartTime;
        /// <summary>
        /// Replaced wholesale when a scan starts, which also empties the quarantined threat list.
        /// </summary>
        private CurrentScansInfo scanInfo;

        public CurrentScanInfoService(IOnDemandScanEvents onDemandScanEvents,
            IOnDemandScanMetadata onDemandScanMetadata,
            IQuarantineContents quarantine,
            IScannerCatalog scannerCatalog)
        {
            Check.NotNull(onDemandScanEvents, nameof(onDemandScanEvents));
            Check.NotNull(onDemandScanMetadata, nameof(onDemandScanMetadata));
            Check.NotNull(quarantine, nameof(quarantine));
            Check.NotNull(scannerCatalog, nameof(scannerCatalog));

            this.onDemandScanEvents = onDemandScanEvents;
            this.onDemandScanMetadata = onDemandScanMetadata;
            this.quarantine = quarantine;
            this.scannerCatalog = scannerCatalog;

            locker = new object();
            scanInfo = new CurrentScansInfo();
        }
        
        public event EventHandler CurrentScanInfoChanged;
        
        public event EventHandler CurrentScanThreatsChanged;
        
        /// <summary>
        /// Returns the stored record under the lock, so readers never see a half-written update.
        /// </summary>
        public CurrentScanInfo CurrentScanInfo
        {
            get
            {
                lock (locker)
                {
                    return scanInfo.ScanInfo;
                }
            }
        }
        
        /// <summary>
        /// Builds a new CurrentScanThreats on each call from the current Id and the immutable list,
        /// so callers cannot alter the held state through it.
        /// </summary>
        public CurrentScanThreats CurrentScanThreats
        {
            get
            {
                lock (locker)
                {
                    return scanInfo.ScanThreats;
                }
            }
        }

        /// <summary>
        /// Until this runs, no handler is attached and both properties keep their constructor
        /// defaults.
        /// </summary>
        public void Initialize()
        {
            onDemandScanEvents.ProgressChanged += HandleScanProgress;
            onDemandScanEvents.Starting += HandleScanStarting;
            onDemandScanEvents.Started += HandleScanStarted;
            onDemandScanEvents.Completed += HandleScanCompleted;
            onDemandScanEvents.Paused += HandleScanPaused;
            onDemandScanEvents.Resumed += HandleScanResumed;

            quarantine.ItemsAdded += HandleQuarantineItemsAdded;
            quarantine.ItemsRemoved += HandleQuarantineItemsRemoved;
            quarantine.ItemsReverted += HandleQuarantineItemsReverted;
        }

        public void Dispose()
        {
            onDemandScanEvents.ProgressChanged -= HandleScanProgress;
            onDemandScanEvents.Starting -= HandleScanStarting;
            onDemandScanEvents.Started -= HandleScanStarted;
            onDemandScanEvents.Completed -= HandleScanCompleted;
            onDemandScanEvents.Paused -= HandleScanPaused;
            onDemandScanEvents.Resumed -= HandleScanResumed;

            quarantine.ItemsAdded -= HandleQuarantineItemsAdded;
            quarantine.ItemsRemoved -= HandleQuarantineItemsRemoved;
            quarantine.ItemsReverted -= HandleQuarantineItemsReverted;
        }

        private void HandleScanProgress(object sender, OnDemandScanProgressEventArgs e)
        {
            lock (locker)
            {
                // This local shadows the field; it starts from the stored record and takes
                // progress, counts and file names from the event.
                var scanInfo = CurrentScanInfo with
                {
                    Progress = e.Progress,
                    ThreatsFound = e.Threats,
                    FilesScannedCount = e.Scanned,
                    LastScannedFile = e.LastScannedFile,
                    OneOfScanningFile = e.OneOfScanningFile
                };
                
                // While paused, pauseDuration does not yet include the ongoing pause because it is
                // only added on resume, so the times keep their last values instead of growing.
                if (!isScanPaused)
                {
                    // GetEstimatedFinishTime reads the stored record, so here it uses the progress
                    // from the previous event, not e.Progress.
                    scanInfo = scanInfo with
                    {
                        ElapsedTime = GetElapsedScanTime(),
                        EstimatedTime = GetEstimatedFinishTime()
                    };
                }

                // Writes through the field; only this assignment makes the update visible to
                // readers.
                this.scanInfo.ScanInfo = scanInfo;
                Log.Trace(CultureInfo.InvariantCulture, "ScanProgress [Progress:{0}, Threats:{1}, Scanned:{2}]",
                    scanInfo.Progress, scanInfo.ThreatsFound, scanInfo.FilesScannedCount);
            }

            // Raised after the lock is released, so subscriber code does not run while the lock is
            // held.
            CurrentScanInfoChanged.SafeInvoke(this, EventArgs.Empty);
        }

        private void HandleScanStarting(object sender, EventArgs e)
        {
            lock (locker)
            {
                // Per-scan timing state is reset so pauses from an earlier scan do not shorten
                // this one's elapsed time.
                pauseDuration = TimeSpan.Zero;

                isScanPaused = false;
                // A new Id for each scan lets listeners tell scans apart, and ScanThreats reports
                // the same Id.
                var id = Guid.NewGuid();
                // EstimatedTime starts as infinite, the same value GetEstimatedFinishTime returns
                // while progress is zero.
                scanInfo = new CurrentScansInfo {ScanInfo = new CurrentScanInfo
                {
                    Id = id,
                    Reason = onDemandScanMetadata.StartMetadata.Reason,
                    Progress = Percentage.Zero,
                    FilesScannedCount = 0,
                    ThreatsFound = 0,
                    ElapsedTime = TimeSpan.Zero,
                    EstimatedTime = Timeout.InfiniteTimeSpan
                }};
            }
            Log.Trace(CultureInfo.InvariantCulture, "Event[{0}]", nameof(IOnDemandScanEvents.Starting));

            CurrentScanInfoChanged.SafeInvoke(this, EventArgs.Empty);
            // Also raised because replacing CurrentScansInfo emptied the quarantined list.
            CurrentScanThreatsChanged.SafeInvoke(this, EventArgs.Empty);
        }

        private void HandleScanStarted(object sender, OnDemandScanStartedEventArgs e)
        {
            // Runs without taking the lock.
            scanStartTime = e.StartedAt;
            scanInfo.ScanInfo = CurrentScanInfo with { StartedAt = scanStartTime };
        }

        private void HandleScanCompleted(object sender, OnDemandScanDetailsEventArgs e)
        {
            lock (locker)
            {
                // Durations under one second are raised to it; for example, 300 ms is reported as
                // 1 s and 5 s stays 5 s. EstimatedTime keeps the value from the last progress
                // event.
                scanInfo.ScanInfo = CurrentScanInfo with
                {
                    Progress = Percentage.Completed,
                    ThreatsFound = e.Threats,
                    FilesScannedCount = e.Scanned,
                    ElapsedTime = e.Duration < ScanDurationMinimum ? ScanDurationMinimum : e.Duration
                };

                // Only on-demand quarantines are counted; a mismatch is logged as an error but does
                // not change the reported state.
                if (scanInfo.ScanInfo.ThreatsFound != scanInfo.QuarantinedThreats.Count)
                {
                    Log.Error("Scan completed but number of threats found ({0}) and number of quarantined items ({1}) does not match.",
                        scanInfo.ScanInfo.ThreatsFound, scanInfo.QuarantinedThreats.Count);
                }
            }            

            Log.Trace(CultureInfo.InvariantCulture, "Scan completed. Threats:{0}, Scanned:{1}", e.Threats, e.Scanned);

            CurrentScanInfoChanged.SafeInvoke(this, EventArgs.Empty);
        }

        private void HandleScanPaused(object sender, OnDemandScanPausedEventArgs e)
        {
            // Only the flag changes here; the paused time is accounted for on resume.
            isScanPaused = true;
        }

        private void HandleScanResumed(object sender, OnDemandScanResumedEventArgs e)
        {
            // Pauses accumulate; for example, pauses of 30 s and 90 s subtract two minutes in
            // total.
            pauseDuration += e.PauseDuration;
            isScanPaused = false;
        }

        private void HandleQuarantineItemsAdded(object sender, QuarantineItemsAddEventArgs e)
        {
            // Only items quarantined by the on-demand scanner are counted toward this scan's
            // threats; quarantines from other scanners are ignored.
            if (scannerCatalog.TryGetScanner(e.ScannerId, out var scanner) 
                && scanner.Type==ScannerType.OnDemand)
            {
                lock (locker)
                {
                    var previousThreats = scanInfo.QuarantinedThreats.Count;
                    // AddRange returns a new list that replaces the reference, so snapshots
                    // already handed out stay unchanged.
                    scanInfo.QuarantinedThreats = scanInfo.QuarantinedThreats.AddRange(e.Items.Select(p => p.Convert()));
                    Log.Trace(CultureInfo.InvariantCulture, "Quaratined item added. Received:{0}, Hold:{1}", previousThreats, scanInfo.QuarantinedThreats.Count);
                }

                CurrentScanThreatsChanged.SafeInvoke(this, EventArgs.Empty);
            }
        } 
        
        private void HandleQuarantineItemsRemoved(object sender, QuarantineItemsRemoveEventArgs e) =>
            HandleQuarantineItemsRemovedOrReverted(e.Items);
        
        private void HandleQuarantineItemsReverted(object sender, QuarantineItemsRevertEventArgs e) =>
            HandleQuarantineItemsRemovedOrReverted(e.Items.Select(p => p.Item));

        private void HandleQuarantineItemsRemovedOrReverted(IEnumerable<QuarantineItem> items)
        {
            bool threatsChanged;
            lock (locker)
            {
                var previousThreats = scanInfo.QuarantinedThreats;
                // Removal is not filtered by scanner type. RemoveRange uses default equality and
                // skips items not in the list, so unrelated items leave the count unchanged.
                scanInfo.QuarantinedThreats = scanInfo.QuarantinedThreats.RemoveRange(items.Select(p => p.Convert()));
                threatsChanged = previousThreats.Count != scanInfo.QuarantinedThreats.Count;
                Log.Trace(CultureInfo.InvariantCulture, "Quaratined item removed. Previous:{0}, Hold:{1}", previousThreats.Count, scanInfo.QuarantinedThreats.Count);
            }

            // The event fires only when at least one item was actually removed.
            if (threatsChanged)
            {
                CurrentScanThreatsChanged.SafeInvoke(this, EventArgs.Empty);
            }
        }

        private TimeSpan GetEstimatedFinishTime()
        {
            // Active time, computed the same way as in GetElapsedScanTime.
            var elapsedTime = DateTimeOffset.Now - scanStartTime - pauseDuration;
            var percentagesLeft = Percentage.Completed - this.CurrentScanInfo.Progress;
            // The estimate scales active elapsed time by the ratio of work left to work done.
            // Example: 2 minutes active with 40% done gives 0.6 / 0.4, so 3 minutes. At zero
            // progress the estimate is unknown.
            var percentagesDone = this.CurrentScanInfo.Progress.Normalized;
            if (percentagesDone <= 0)
            {
                return Timeout.InfiniteTimeSpan;
            }
            return TimeSpan.FromTicks((long) (elapsedTime.Ticks * percentagesLeft.Normalized / percentagesDone));
        }

        /// <summary>
        /// For example, five minutes after start with one minute paused in total gives four
        /// minutes.
        /// </summary>
        private TimeSpan GetElapsedScanTime()
        {
            return DateTimeOffset.Now - scanStartTime - pauseDuration;
        }

        /// <summary>
        /// Sets the logger and the one-second completion minimum before any instance is used.
        /// </summary>
        static CurrentScanInfoService()
        {
            Log = LogManager.GetCurrentClassLogger();

            ScanDurationMinimum = TimeSpan.FromSeconds(1);
        }

        /// <summary>
        /// Mutable holder for the scan record and its quarantined list. It is only read or written
        /// by the outer class, mostly under its lock.
        /// </summary>
        private class CurrentScansInfo
        {
            private CurrentScanInfo scanInfo;
            private IImmutableList<IQuarantinedItem> quarantinedThreats;

            public CurrentScanInfo ScanInfo
            { 
                get => this.scanInfo; 
                set => this.scanInfo = value; 
            }
            
            /// <summary>
            /// Computed on each access, so the Id and list always match the current values.
            /// </summary>
            public CurrentScanThreats ScanThreats 
            { 
                get
                {
                    return new CurrentScanThreats()
                    {
                        Id = ScanInfo.Id,
                        QuarantinedThreats = QuarantinedThreats
                    };
                }
            }

            public IImmutableList<IQuarantinedItem> QuarantinedThreats 
            { 
                get => quarantinedThreats; 
                set => quarantinedThreats = value; 
            }

            /// <summary>
            /// Starts with an empty record and an empty list, so both outer properties return
            /// usable values before any scan has run.
            /// </summary>
            public CurrentScansInfo()
            {
                scanInfo = new CurrentScanInfo();
                quarantinedThreats = ImmutableList<IQuarantinedItem>.Empty;
            }
        }
    }
}
