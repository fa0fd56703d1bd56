/*
 * Sends antivirus engine details as telemetry whenever they differ from what was last sent.
 * Initialize subscribes to the provider's InfoChanged event and runs the tracking job once, so the
 * current details are sent at startup. Each later change runs the same job again. The job copies
 * every name/value item into an EngineInfoEvent, tracks it, and only then stores the list as the
 * last sent state.
 */
using System;
using System.Collections.Immutable;
using System.Linq;
using System.Threading.Tasks;
using Foundation;
using Foundation.Annotations;
using Foundation.Common.Threading;
using Foundation.Composition;
using Foundation.Tracking;
using Suite.Common.Communication;

namespace Suite.Service.Av.Tracking;

internal class EngineInfoTrackingService : IContainerScopeService, IDisposable, IAsyncDisposable
{
    private readonly IMetaEventTracker _eventTracker;
    private readonly IAvEngineInfoProvider _engineInfoProvider;
    private readonly TaskRunner _eventTask;

    /// <summary>
    /// Starts empty, so the first non-empty details list never matches and is always sent.
    /// </summary>
    private IImmutableList<EngineInfoDetailsItem> _lastState = ImmutableList<EngineInfoDetailsItem>.Empty;

    public EngineInfoTrackingService(
        IMetaEventTracker eventTracker,
        IAvEngineInfoProvider engineInfoProvider)
    {
        Check.NotNull(eventTracker, nameof(eventTracker));
        Check.NotNull(engineInfoProvider, nameof(engineInfoProvider));

        _eventTracker = eventTracker;
        _engineInfoProvider = engineInfoProvider;
        _eventTask = new TaskRunner(EventTrack);
    }

    public void Initialize()
    {
        _engineInfoProvider.InfoChanged += OnInfoChanged;

        _eventTask.Run();
    }

    public void Dispose()
    {
        // Unsubscribes first, so change events stop requesting runs before the runner is disposed.
        _engineInfoProvider.InfoChanged -= OnInfoChanged;

        _eventTask.Dispose();
    }

    public async ValueTask DisposeAsync()
    {
        _engineInfoProvider.InfoChanged -= OnInfoChanged;

        await _eventTask.DisposeAsync().ConfigureAwait(false);
    }

    private void OnInfoChanged(object sender, EventArgs args)
    {
        _eventTask.Run();
    }

    private void EventTrack()
    {
        var details = _engineInfoProvider.Details;

        // check if there is any difference
        if (_lastState.SequenceEqual(details))
        {
            return;
        }

        // transform details to the telemetry event
        var engineDetailsEvent = new EngineInfoEvent();

        foreach (var item in details)
        {
            // Add throws on a repeated Name, which ends the run before Track and leaves _lastState
            // unchanged.
            engineDetailsEvent.Details.Add(item.Name, item.Value);
        }

        // call tracking
        _eventTracker.Track(engineDetailsEvent);

        // remember the last track state
        _lastState = details;
    }
}
