/*
 * Turns scanner, quarantine and ransomware events into activity records. Each handler maps the
 * items of its event to (id, name or path, ActivityType) tuples and passes them to
 * IActivityControls.AddActivity as one batch. Initialize attaches every handler and Dispose
 * detaches the same set, so both must change together when an event source is added.
 */
using System.Linq;
using Calvotor.Abstractions.Quarantine;
using Calvotor.Abstractions.RansomwareScan;
using Calvotor.Abstractions.Scanner;
using Foundation;
using Foundation.Annotations;
using Foundation.Composition;
using Suite.Common.Av.Activity;

namespace Suite.Service.Av.Activity
{
    internal class ActivityService : IContainerScopeService
    {
        private readonly IScannerEvents _scannerEvents;
        private readonly IActivityControls _activityControls;
        private readonly IQuarantineContents _quarantineContents;
        private readonly IRansomwareScannerEvents _ransomwareScannerEvents;

        public ActivityService(IScannerEvents scannerEvents, IActivityControls activityControls, IQuarantineContents quarantineContents,
            IRansomwareScannerEvents ransomwareScannerEvents)
        {
            Check.NotNull(scannerEvents, nameof(scannerEvents));
            Check.NotNull(activityControls, nameof(activityControls));
            Check.NotNull(quarantineContents, nameof(quarantineContents));
            Check.NotNull(ransomwareScannerEvents, nameof(ransomwareScannerEvents));

            _scannerEvents = scannerEvents;
            _activityControls = activityControls;
            _quarantineContents = quarantineContents;
            _ransomwareScannerEvents = ransomwareScannerEvents;
        }

        public void Initialize()
        {
            // Handlers run on whichever thread raises the event, and AddActivity blocks that
            // thread until the stored history has loaded.
            _scannerEvents.ThreatDetected += OnThreatIsDetected;
            _quarantineContents.ItemsAdded += HandleQuarantineItemsAdded;
            _quarantineContents.ItemsRemoved += HandleQuarantineItemsRemoved;
            _quarantineContents.ItemsReverted += HandleQuarantineItemsReverted;
            _ransomwareScannerEvents.ProcessTerminated += OnRansomwareProcessTerminated;
        }

        public void Dispose()
        {
            _scannerEvents.ThreatDetected -= OnThreatIsDetected;
            _quarantineContents.ItemsAdded -= HandleQuarantineItemsAdded;
            _quarantineContents.ItemsRemoved -= HandleQuarantineItemsRemoved;
            _quarantineContents.ItemsReverted -= HandleQuarantineItemsReverted;
            _ransomwareScannerEvents.ProcessTerminated -= OnRansomwareProcessTerminated;
        }

        void OnThreatIsDetected(object sender, ThreatDetectedEventArgs e)
        {
            // Scan detections record only the file name, whereas ransomware entries carry the full
            // executable path.
            _activityControls.AddActivity(new[] { (e.ThreatId, e.FileInfo.Name, ActivityType.OnDemandScan) });
        }

        void HandleQuarantineItemsAdded(object sender, QuarantineItemsAddEventArgs e)
        {
            // The Select is lazy: AddActivity enumerates it inside ModifyItems, so all items of
            // one event get one timestamp. The tuple names differ from the parameter's, but the
            // conversion goes by position.
            _activityControls.AddActivity(e.Items.Select(p => (Id: p.Id, Name: p.File.Name, Type: ActivityType.Quarantine)));
        }

        void HandleQuarantineItemsRemoved(object sender, QuarantineItemsRemoveEventArgs e)
        {
            // An item removed from quarantine is logged as a restore.
            _activityControls.AddActivity(e.Items.Select(p => (Id: p.Id, Name: p.File.Name, Type: ActivityType.Restore)));
        }

        void HandleQuarantineItemsReverted(object sender, QuarantineItemsRevertEventArgs e)
        {
            // Revert event items wrap the quarantine entry in an Item property.
            _activityControls.AddActivity(e.Items.Select(p => (Id: p.Item.Id, Name: p.Item.File.Name, Type: ActivityType.Revert)));
        }

        private void OnRansomwareProcessTerminated(object sender, ProcessTerminatedEventArgs e)
        {
            // A terminated ransomware process is logged under its own ActivityType.
            _activityControls.AddActivity(new[] { (e.ThreatId, e.ExecutablePath, ActivityType.Ransomware) });
        }
    }
}
