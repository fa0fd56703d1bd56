/*
 * Merges the scan lifecycle events of every injected IScanEvents source into one set of Started,
 * Paused, Resumed, Completed and Canceled events. Initialize attaches one private forwarder per
 * event kind to each source, and Dispose detaches the same forwarders, so events flow only between
 * those two calls. Each forwarder re-raises with this object as sender and passes the original
 * event args through unchanged.
 */
using System;
using System.Collections.Generic;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Composition;

namespace Suite.Service.Av.Internal;

internal sealed class ScanEvents : IScanEvents, IInitializable, IDisposable
{
    /// <summary>
    /// Enumerated in both Initialize and Dispose, so the same sources receive and then lose the
    /// forwarders.
    /// </summary>
    private readonly IEnumerable<IScanEvents> scanEvents;
    
    public ScanEvents(IEnumerable<IScanEvents> scanEvents)
    {
        Check.NotNull(scanEvents);

        this.scanEvents = scanEvents;
    }

    public event EventHandler<ValueEventArgs<ScanInfo>> Started;

    public event EventHandler<ValueEventArgs<ScanInfo>> Paused;

    public event EventHandler<ValueEventArgs<ScanInfo>> Resumed;

    public event EventHandler<ValueEventArgs<ScanInfo>> Completed;

    public event EventHandler<ValueEventArgs<ScanInfo>> Canceled;

    public void Initialize()
    {
        foreach (var events in scanEvents)
        {
            events.Started += EventsStarted;
            events.Completed += EventsCompleted;
            events.Canceled += EventsCanceled;
            events.Paused += EventsPaused;
            events.Resumed += EventsResumed;
        }
    }

    /// <summary>
    /// Removal works because the method-group delegates compare equal to the ones added in
    /// Initialize.
    /// </summary>
    public void Dispose()
    {
        foreach (var events in scanEvents)
        {
            events.Started -= EventsStarted;
            events.Completed -= EventsCompleted;
            events.Canceled -= EventsCanceled;
            events.Paused -= EventsPaused;
            events.Resumed -= EventsResumed;
        }
    }

    /// <summary>
    /// Listeners see this aggregator as sender, so they cannot tell which source raised the event.
    /// </summary>
    private void EventsStarted(object sender, ValueEventArgs<ScanInfo> e)
    {
        Started.SafeInvoke(this, e);
    }

    private void EventsCompleted(object sender, ValueEventArgs<ScanInfo> e)
    {
        Completed.SafeInvoke(this, e);
    }

    private void EventsCanceled(object sender, ValueEventArgs<ScanInfo> e)
    {
        Canceled.SafeInvoke(this, e);
    }

    private void EventsPaused(object sender, ValueEventArgs<ScanInfo> e)
    {
        Paused.SafeInvoke(this, e);
    }

    private void EventsResumed(object sender, ValueEventArgs<ScanInfo> e)
    {
        Resumed.SafeInvoke(this, e);
    }
}
