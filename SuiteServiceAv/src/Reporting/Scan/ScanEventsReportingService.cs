/*
 * Turns scan lifecycle notifications into tracked reporting events. After Initialize subscribes,
 * each start, cancel or completion handler queues work that builds a start or end event from the
 * ScanInfo, stamps a shared check-attempt id, and passes it to the tracker. Disposal unsubscribes
 * and then releases the task queue's ownership token.
 */
using System;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Common.IO;
using Foundation.Common.Security;
using Foundation.Common.Threading;
using Foundation.Composition;
using Foundation.Tracking;

namespace Suite.Service.Av.Reporting.Scan
{
  internal sealed class ScanEventsReportingService : IContainerScopeService, IAsyncDisposable, IDisposable
  {
    private readonly IScanEvents scanEvents;
    private readonly IMetaEventTracker eventTracker;
    private readonly ITaskQueueOwnershipToken ownershipToken;
    private readonly ITaskQueue taskQueue;

    public ScanEventsReportingService(IScanEvents scanEvents, IMetaEventTracker eventTracker)
    {
      Check.NotNull(scanEvents, nameof(scanEvents));
      Check.NotNull(eventTracker, nameof(eventTracker));

      this.scanEvents = scanEvents;
      this.eventTracker = eventTracker;

      // Reporting runs on this private queue, and the service keeps the ownership token only so it
      // can release the queue when the service is disposed.
      taskQueue = TaskQueueFactory.CreateWithLogging("@rep.ScanEventsReportingService", out ownershipToken);
    }

    /// <summary>
    /// No events are reported until this runs, and calling it twice would subscribe each handler
    /// twice.
    /// </summary>
    public void Initialize()
    {
      scanEvents.Started += HandleScanStarted;
      scanEvents.Canceled += HandleScanCanceled;
      scanEvents.Completed += HandleScanCompleted;
    }

    public async ValueTask DisposeAsync()
    {
      // Unsubscribing first stops new work from being queued while the queue is being released.
      Unsubscribe();
      await ownershipToken.DisposeAsync().ConfigureAwait(false);
    }

    public void Dispose()
    {
      Unsubscribe();
      ownershipToken.Dispose();
    }

    private void Unsubscribe()
    {
      scanEvents.Started -= HandleScanStarted;
      scanEvents.Canceled -= HandleScanCanceled;
      scanEvents.Completed -= HandleScanCompleted;
    }

    private void HandleScanStarted(object sender, ValueEventArgs<ScanInfo> e)
    {
      // The handler only enqueues, so building and tracking the event happen off the thread that
      // raised the notification.
      taskQueue.WithOperationName("ScanEventsReportingService.HandleScanStarted").Enqueue(() =>
      {
        var @event = new ScanStartEvent();

        SetBaseEventDataFrom(@event, e.Value);
        SetEventSpecificDataFrom(@event, e.Value);

        eventTracker.Track(@event);
      });
    }

    private void HandleScanCanceled(object sender, ValueEventArgs<ScanInfo> e)
    {
      taskQueue.WithOperationName("ScanEventsReportingService.HandleScanCanceled").Enqueue(() =>
      {
        var @event = new ScanEndEvent();

        SetBaseEventDataFrom(@event, e.Value);
        SetEventSpecificDataFrom(@event, e.Value);

        // A canceled scan is reported as an end event carrying an error, while a completed scan
        // leaves ErrorCode at 0 and ErrorDescription null.
        @event.ErrorCode = 6; 
        @event.ErrorDescription = "cancelled";

        eventTracker.Track(@event);
      });
    }
    
    private void HandleScanCompleted(object sender, ValueEventArgs<ScanInfo> e)
    {
      taskQueue.WithOperationName("ScanEventsReportingService.HandleScanCompleted").Enqueue(() =>
      {
        var @event = new ScanEndEvent();

        SetBaseEventDataFrom(@event, e.Value);
        SetEventSpecificDataFrom(@event, e.Value);

        eventTracker.Track(@event);
      });
    }

    private static void SetBaseEventDataFrom(ScanEvent @event, ScanInfo scanInfo)
    {
      // The id is a hash of the scan type followed by the start time in ticks, so the start and
      // end reports of one scan get the same id. For example, a type named Full with ticks 100
      // hashes the string "Full100". Invariant culture keeps the digits the same on every locale.
      @event.CheckAttemptId =
        HashHelper.GetHash(scanInfo.ScanType + scanInfo.StartTime.Ticks.ToString(System.Globalization.CultureInfo.InvariantCulture)).ToGuid();
    }

    private static void SetEventSpecificDataFrom(ScanStartEvent @event, ScanInfo scanInfo)
    {
      // The start report gets the reason from the action metadata, and its notes carry only the
      // scan type.
      @event.Reason = scanInfo.ActionMetadata.Reason.ToReportingFormat();

      var details = new ScanEndEventDetails { ScanType = scanInfo.ScanType.ToString().ToLowerInvariant() };
      @event.Details = details;
    }

    private static void SetEventSpecificDataFrom(ScanEndEvent @event, ScanInfo scanInfo)
    {
      @event.Duration = scanInfo.ElapsedTime;

      var details = new ScanEndEventDetails
      {
        ScanType = scanInfo.ScanType.ToString().ToLowerInvariant(),
        FilesScannedCount = scanInfo.FilesScannedCount,
        ThreatsFound = scanInfo.ThreatsFound
      };

      // Each threat is copied with all of its text lowercased, and the Win32 long-path prefix is
      // trimmed from the location before lowercasing.
      foreach (var threat in scanInfo.Threats)
      {
        var scanThreat = new ScanEventThreat
        {
          Path = LongPathHelper.TrimWin32LongPath(threat.OriginalLocation).ToLowerInvariant(),
          FileHash = threat.Hash.ToLowerInvariant(),
          Resolution = threat.Resolution.ToString().ToLowerInvariant(),
          Type = threat.Type.ToLowerInvariant(),
          Name = threat.Name.ToLowerInvariant(),
          ScannerType = threat.ScannerType.ToLowerInvariant(),
          UnpackerType = threat.UnpackerType.ToLowerInvariant()
        };
        details.Threats.Add(scanThreat);
      }
      @event.Details = details;
    }
  }
}
