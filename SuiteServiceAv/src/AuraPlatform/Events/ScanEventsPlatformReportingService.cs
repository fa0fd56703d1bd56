/*
 * Turns scan and quarantine notifications into platform tracking events. Initialize attaches
 * handlers to scan start, cancel and completion and to quarantine removals and reverts. Each
 * handler enqueues work on a private logging task queue, and that work builds a data-contract
 * payload and passes it to the meta event tracker with fixed event names and targets. Both dispose
 * paths detach the same handlers and then release the queue's ownership token.
 */
using Calvotor.Abstractions.Quarantine;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Common.Threading;
using Foundation.Composition;
using Foundation.Tracking;
using Foundation.Tracking.Declarative;
using System.Runtime.Serialization;
using Suite.Common.Av;
using System;
using System.Threading.Tasks;

namespace Suite.Service.Av.AuraPlatform.Events;

internal sealed class ScanEventsPlatformReportingService : IContainerScopeService, IAsyncDisposable, IDisposable
{
    private readonly IScanEvents scanEvents;
    private readonly IQuarantineContents quarantineContents;
    private readonly IMetaEventTracker eventTracker;
    private readonly ITaskQueue taskQueue;
    private readonly ITaskQueueOwnershipToken queueToken;

    public ScanEventsPlatformReportingService(
        IScanEvents scanEvents,
        IQuarantineContents quarantineContents,
        IMetaEventTracker eventTracker)
    {
        Check.NotNull(scanEvents, nameof(scanEvents));
        Check.NotNull(quarantineContents, nameof(quarantineContents));
        Check.NotNull(eventTracker, nameof(eventTracker));

        this.scanEvents = scanEvents;
        this.quarantineContents = quarantineContents;
        this.eventTracker = eventTracker;
        // The factory returns an ownership token along with the queue, and both dispose paths
        // release that token rather than the queue.
        taskQueue = TaskQueueFactory.CreateWithLogging(nameof(ScanEventsPlatformReportingService), out queueToken);
    }

    /// <summary>
    /// Nothing is tracked until this runs, because the constructor attaches no handlers.
    /// </summary>
    public void Initialize()
    {
        scanEvents.Started += HandleScanStarted;
        // Cancellation and completion share one handler, so a canceled scan also produces a
        // scan-end event.
        scanEvents.Canceled += HandleScanCompleted;
        scanEvents.Completed += HandleScanCompleted;
        quarantineContents.ItemsRemoved += HandleQuarantineContentsItemsRemoved;
        quarantineContents.ItemsReverted += HandleQuarantineContentsItemsReverted;
    }

    public async ValueTask DisposeAsync()
    {
        // Handlers are detached before the token is released, so events raised during teardown add
        // no new work to the queue.
        UnsubscribeEvents();
        await queueToken.DisposeAsync()
            .ConfigureAwait(false);
    }

    public void Dispose()
    {
        UnsubscribeEvents();

        queueToken.Dispose();
    }

    /// <summary>
    /// Interpolating the enum yields its member name, or the number for a value with no named
    /// member.
    /// </summary>
    private static string ToScanTypeString(ScanType type)
    {
        return $"{type}";
    }

    private void UnsubscribeEvents()
    {
        scanEvents.Started -= HandleScanStarted;
        scanEvents.Canceled -= HandleScanCompleted;
        scanEvents.Completed -= HandleScanCompleted;
        quarantineContents.ItemsRemoved -= HandleQuarantineContentsItemsRemoved;
        quarantineContents.ItemsReverted -= HandleQuarantineContentsItemsReverted;
    }

    private void HandleScanStarted(object? sender, ValueEventArgs<ScanInfo> e)
    {
        // Behavioral scans get no start event, but the completion handler has no such check.
        if (e.Value.ScanType is not ScanType.Behavioral)
        {
            taskQueue.WithOperationName(nameof(HandleScanStarted))
                .Enqueue(() =>
                {
                    // The payload is built inside the queued delegate, so ScanInfo is read when
                    // the queue runs the delegate, not when the event fires.
                    var eventData = new ScanPlatformEventData
                    {
                        ScanType = ToScanTypeString(e.Value.ScanType),
                        ScanStartTimestampSeconds = e.Value.StartTime.ToUnixTimeSeconds(),
                    };

                    eventTracker.Track(eventData, new EventMetadata("face_scan", SuitePlatformFeatures.Antivirus.Feature, new EventTarget("av")));
                });
        }
    }

    private void HandleScanCompleted(object? sender, ValueEventArgs<ScanInfo> e)
    {
        taskQueue.WithOperationName(nameof(HandleScanCompleted))
        .Enqueue(() =>
        {
            var eventData = new ScanEndPlatformEventData
            {
                ScanType = ToScanTypeString(e.Value.ScanType),
                ScanStartTimestampSeconds = e.Value.StartTime.ToUnixTimeSeconds(),
                ScanEndTimestampSeconds = e.Value.EndTime.ToUnixTimeSeconds(),
                ScanDurationSeconds = (int)(e.Value.EndTime - e.Value.StartTime).TotalSeconds,
                FilesScanned = (int)e.Value.FilesScannedCount,
                FilesDiscovered = (int)e.Value.FilesScannedCount,
                ThreatsFound = (int)e.Value.ThreatsFound,
            };

            eventTracker.Track(eventData, new EventMetadata("face_scan_end", SuitePlatformFeatures.Antivirus.Feature, new EventTarget("av_end")));
        });
    }

    /// <summary>
    /// Reports how many quarantine items were removed as a threats_resolved event.
    /// </summary>
    private void HandleThreatDestroyed(int count)
    {
        taskQueue.WithOperationName(nameof(HandleThreatDestroyed))
            .Enqueue(() =>
            {
                var threatsResolvedData = new ThreatsResolvedPlatformEventData
                {
                    ThreatsResolved = count
                };

                eventTracker.Track(threatsResolvedData, new EventMetadata("threats_resolved", SuitePlatformFeatures.Antivirus.Feature, new EventTarget("threats_resolved")));
            });
    }

    /// <summary>
    /// Reverts use the same payload type, event name and target as removals, so the tracked event
    /// does not record which of the two occurred.
    /// </summary>
    private void HandleThreatReverted(int count)
    {
        taskQueue.WithOperationName(nameof(HandleThreatReverted))
             .Enqueue(() =>
             {
                 var threatsResolvedData = new ThreatsResolvedPlatformEventData
                 {
                     ThreatsResolved = count
                 };

                 eventTracker.Track(threatsResolvedData, new EventMetadata("threats_resolved", SuitePlatformFeatures.Antivirus.Feature, new EventTarget("threats_resolved")));
             });
    }

    private void HandleQuarantineContentsItemsRemoved(object? sender, QuarantineItemsRemoveEventArgs e)
    {
        // The count comes straight from the event's item list, so an empty list still enqueues an
        // event reporting zero.
        HandleThreatDestroyed(e.Items.Count);
    }

    private void HandleQuarantineContentsItemsReverted(object? sender, QuarantineItemsRevertEventArgs e)
    {
        HandleThreatReverted(e.Items.Count);
    }
}

/// <summary>
/// The data member names set the serialized keys, such as start_timestamp, independently of the
/// property names.
/// </summary>
[DataContract]
internal record ScanPlatformEventData
{
    [DataMember(Name = "start_timestamp", IsRequired = true)]
    public long ScanStartTimestampSeconds { get; init; }

    /// <summary>
    /// Defaults to the empty string so that this required member is never null when left unset.
    /// </summary>
    [DataMember(Name = "scan_type", IsRequired = true)]
    public string ScanType { get; init; } = string.Empty;
}

[DataContract]
internal record ThreatsResolvedPlatformEventData
{
    [DataMember(Name = "threats_resolved", IsRequired = true)]
    public int ThreatsResolved { get; init; }
}
