/*
 * Combines progress and quarantined threats from several scans that a single service reports one
 * snapshot at a time. The service exposes only the latest scan's info and threats, each with its
 * own change event. Each handler reads that snapshot, stores it in a dictionary keyed by scan id,
 * and then recomputes the totals over every stored scan. Initialize subscribes and takes a first
 * snapshot so values are correct before any event fires, and Dispose unsubscribes. The shown code
 * never removes entries, so totals include every scan seen since initialization.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using Calvotor.Abstractions;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Common.Collections;
using Foundation.Composition;
using Suite.Common.Av.Communication;

namespace Suite.Client.Av.Internal
{
    internal class CurrentScansAggregatedInfo : NotifyPropertyChanged, IInitializable, IDisposable, ICurrentScansAggregatedInfo
    {
        private readonly ICurrentScanInfoService m_CurrentScanInfoService;
        private readonly ObservableList<IQuarantinedItem> m_QuarantinedThreats;
        /// <summary>
        /// Info and threats arrive through separate events. Each entry keeps the latest of each,
        /// and a half that has not arrived yet is a newly constructed empty object.
        /// </summary>
        private readonly ConcurrentDictionary<Guid, (CurrentScanInfo Info, CurrentScanThreats Threats)> m_OngoingScans;
        private TimeSpan m_ElapsedTime;
        private long m_FilesScannedCount;

        public CurrentScansAggregatedInfo(ICurrentScanInfoService currentScanInfoService)
        {
            m_QuarantinedThreats = new ObservableList<IQuarantinedItem>();
            m_OngoingScans = new ConcurrentDictionary<Guid, (CurrentScanInfo Info, CurrentScanThreats Threats)>();

            Check.NotNull(currentScanInfoService, nameof(currentScanInfoService));

            m_CurrentScanInfoService = currentScanInfoService;
        }

        public IObservableReadOnlyCollection<IQuarantinedItem> QuarantinedThreats => m_QuarantinedThreats;

        public long FilesScannedCount
        {
            get => m_FilesScannedCount;
            private set => SetProperty(ref m_FilesScannedCount, value);
        }

        public TimeSpan ElapsedTime
        {
            get => m_ElapsedTime;
            private set => SetProperty(ref m_ElapsedTime, value);
        }

        public void Initialize()
        {
            m_CurrentScanInfoService.CurrentScanInfoChanged += HandleCurrentScanInfoChanged;
            m_CurrentScanInfoService.CurrentScanThreatsChanged += HandleCurrentScanThreatsChanged;

            UpdateScanInfo();
            UpdateQuarantinedThreats();
        }

        public void Dispose()
        {
            m_CurrentScanInfoService.CurrentScanInfoChanged -= HandleCurrentScanInfoChanged;
            m_CurrentScanInfoService.CurrentScanThreatsChanged -= HandleCurrentScanThreatsChanged;
        }

        private void HandleCurrentScanInfoChanged(object sender, EventArgs e)
        {
            UpdateScanInfo();
        }

        private void HandleCurrentScanThreatsChanged(object e, EventArgs o)
        {
            UpdateQuarantinedThreats();
        }

        private void UpdateScanInfo()
        {
            var scanInfo = m_CurrentScanInfoService.CurrentScanInfo;
            // Snapshots with an empty id are not stored. When the id already exists, only the info
            // is replaced and the stored threats are kept. For example, scan A at 100 files and
            // scan B at 50 files give a FilesScannedCount of 150.
            if (scanInfo.Id != Guid.Empty) m_OngoingScans.AddOrUpdate(scanInfo.Id, (scanInfo, new CurrentScanThreats()), (e, p) => (scanInfo, p.Threats));

            FilesScannedCount = m_OngoingScans.Sum(x => x.Value.Info.FilesScannedCount);
            // Elapsed times are summed in ticks, so two overlapping scans of 2 minutes each report
            // 4 minutes, not wall-clock time.
            ElapsedTime = new TimeSpan(m_OngoingScans.Sum(x => x.Value.Info.ElapsedTime.Ticks));
        }

        private void UpdateQuarantinedThreats()
        {
            var threats = m_CurrentScanInfoService.CurrentScanThreats;
            // This mirrors UpdateScanInfo: an existing entry keeps its info and only its threats
            // are replaced.
            if (threats.Id != Guid.Empty) m_OngoingScans.AddOrUpdate(threats.Id, (new CurrentScanInfo(), threats), (e, p) => (p.Info, threats));

            // The whole list is rebuilt from the quarantined threats of all stored scans, not
            // appended to.
            m_QuarantinedThreats.Reset(m_OngoingScans.SelectMany(x => x.Value.Threats.QuarantinedThreats));
        }
    }
}
