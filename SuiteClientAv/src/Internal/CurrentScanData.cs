/*
 * Mirrors the scan snapshot held by an ICurrentScanInfoService into individual properties and an
 * observable list that a view can bind to. Initialize subscribes to the service's two change
 * events and then pulls the current state. Each later event re-reads the matching snapshot:
 * UpdateScanInfo copies the scan fields into the properties, and UpdateThreats refills the
 * quarantined list. Until Initialize runs, the properties keep their constructor defaults. Dispose
 * removes both handlers but leaves the service itself alone.
 */
namespace Suite.Client.Av.Internal {
    using Foundation.Annotations;
    using Foundation.Common;
    using Foundation.Common.Collections;
    using NLog;
    using Suite.Common.Av.Communication;
    using System;
    using System.Globalization;

    internal sealed class CurrentScanData : NotifyPropertyChanged, ICurrentScanData, IDisposable {
        static CurrentScanData() { }

        private static readonly ILogger Log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Source of the snapshots; it is passed in from outside, so Dispose only detaches from its
        /// events and leaves its lifetime to the caller.
        /// </summary>
        private readonly ICurrentScanInfoService currentScanInfoService;
        /// <summary>
        /// Created once and never replaced, so anyone watching the collection exposed by
        /// QuarantinedThreats stays attached across updates; within this class only UpdateThreats
        /// changes its contents.
        /// </summary>
        private readonly ObservableList<IQuarantinedItem> quarantinedThreats;

        private DateTimeOffset startedAt;

        private TimeSpan elapsedTime;

        private TimeSpan estimatedTime;

        private Reason reason;

        private long filesDiscoveredCount;

        private long filesScannedCount;

        private string lastScannedFile;

        private string oneOfScanningFile;

        private Percentage progress;

        private long threatsFound;
        

        /// <summary>
        /// The text fields and the reason start as string.Empty and Reason.Empty rather than null,
        /// so bindings read defined values before Initialize copies the first snapshot.
        /// </summary>
        public CurrentScanData(ICurrentScanInfoService currentScanInfoService) {
            this.quarantinedThreats = new ObservableList<IQuarantinedItem>();
            this.lastScannedFile = string.Empty;
            this.oneOfScanningFile = string.Empty;
            this.reason = Reason.Empty;
            Check.NotNull(currentScanInfoService, "currentScanInfoService");

            this.currentScanInfoService = currentScanInfoService;
        }

        public DateTimeOffset StartedAt {
            get
            {
                return this.startedAt;
            }
            private set
            {
                // Every setter passes its own property name to SetProperty, so each change is
                // announced under the name that listeners bind to; the setters are private, so
                // only this class changes the values.
                this.SetProperty(ref this.startedAt, value, null, "StartedAt");
            }
        }

        public string LastScannedFile {
            get
            {
                return this.lastScannedFile;
            }
            private set
            {
                this.SetProperty(ref this.lastScannedFile, value, null, "LastScannedFile");
            }
        }

        public string OneOfScanningFile {
            get
            {
                return this.oneOfScanningFile;
            }
            private set
            {
                this.SetProperty(ref this.oneOfScanningFile, value, null, "OneOfScanningFile");
            }
        }

        public Reason Reason {
            get
            {
                return this.reason;
            }
            private set
            {
                this.SetProperty(ref this.reason, value, null, "Reason");
            }
        }

        public Percentage Progress {
            get
            {
                return this.progress;
            }
            private set
            {
                this.SetProperty(ref this.progress, value, null, "Progress");
            }
        }

        public long FilesDiscoveredCount {
            get
            {
                return this.filesDiscoveredCount;
            }
            private set
            {
                this.SetProperty(ref this.filesDiscoveredCount, value, null, "FilesDiscoveredCount");
            }
        }

        public long FilesScannedCount {
            get
            {
                return this.filesScannedCount;
            }
            private set
            {
                this.SetProperty(ref this.filesScannedCount, value, null, "FilesScannedCount");
            }
        }

        public long ThreatsFound {
            get
            {
                return this.threatsFound;
            }
            private set
            {
                this.SetProperty(ref this.threatsFound, value, null, "ThreatsFound");
            }
        }

        public TimeSpan ElapsedTime {
            get
            {
                return this.elapsedTime;
            }
            private set
            {
                this.SetProperty(ref this.elapsedTime, value, null, "ElapsedTime");
            }
        }

        public TimeSpan EstimatedTime {
            get
            {
                return this.estimatedTime;
            }
            private set
            {
                this.SetProperty(ref this.estimatedTime, value, null, "EstimatedTime");
            }
        }

        /// <summary>
        /// Hands out the internal ObservableList through a read-only interface, so consumers can
        /// observe the items but not edit them.
        /// </summary>
        public IObservableReadOnlyCollection<IQuarantinedItem> QuarantinedThreats {
            get
            {
                return this.quarantinedThreats;
            }
        }

        /// <summary>
        /// The handlers are attached before the first read, so a change arriving between the two
        /// steps still reaches an event handler; reading first would let a change slip in before
        /// the subscription and go unseen until the next one.
        /// </summary>
        public void Initialize()
        {
            currentScanInfoService.CurrentScanInfoChanged += this.HandleCurrentScanInfoChanged;
            this.currentScanInfoService.CurrentScanThreatsChanged += this.HandleCurrentScanThreatsChanged;


            // If the service has not yet received a snapshot, CurrentScanInfo and
            // CurrentScanThreats may still be null and these reads leave the defaults in place.
            this.UpdateScanInfo();
            this.UpdateThreats();
        }

        /// <summary>
        /// Detaches the same handler instances that Initialize attached; after this the properties
        /// keep the last values copied into them.
        /// </summary>
        public void Dispose() {
            currentScanInfoService.CurrentScanInfoChanged -= this.HandleCurrentScanInfoChanged;
            this.currentScanInfoService.CurrentScanThreatsChanged -= this.HandleCurrentScanThreatsChanged;
        }

        private void HandleCurrentScanInfoChanged(object sender, EventArgs e) {
            this.UpdateScanInfo();
        }

        private void HandleCurrentScanThreatsChanged(object sender, EventArgs e) {
            this.UpdateThreats();
        }

        /// <summary>
        /// Reads the snapshot once into a local, so all nine copied properties come from one object
        /// even if the service stores a new one while this runs; with no snapshot it returns and
        /// leaves every property as it was.
        /// </summary>
        private void UpdateScanInfo() {
            var scanInfo = currentScanInfoService.CurrentScanInfo;
            if (scanInfo == null) {
                return;
            }

            this.Reason = scanInfo.Reason;
            this.Progress = scanInfo.Progress;
            this.FilesScannedCount = scanInfo.FilesScannedCount;
            this.LastScannedFile = scanInfo.LastScannedFile;
            this.OneOfScanningFile = scanInfo.OneOfScanningFile;
            this.ThreatsFound = scanInfo.ThreatsFound;
            this.StartedAt = scanInfo.StartedAt;
            this.ElapsedTime = scanInfo.ElapsedTime;
            this.EstimatedTime = scanInfo.EstimatedTime;

            // The trace reads from the snapshot rather than from the properties, so it shows
            // exactly what the service delivered.
            Log.Trace(CultureInfo.InvariantCulture, "{0}. Progress = {1}, ThreatsFound = {2}, FilesScannedCount = {3}", new object[] { "CurrentScanData info", scanInfo.Progress, scanInfo.ThreatsFound, scanInfo.FilesScannedCount });
        }

        /// <summary>
        /// Passes the snapshot's whole list to Reset instead of adding or removing items one at a
        /// time, so each threats snapshot is handed over as a unit.
        /// </summary>
        private void UpdateThreats() {
            var threats = currentScanInfoService.CurrentScanThreats;
            if (threats == null) {
                return;
            }

            this.quarantinedThreats.Reset(threats.QuarantinedThreats);
        }
    }
}
