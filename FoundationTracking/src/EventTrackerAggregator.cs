using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Foundation.Annotations;

namespace Foundation.Tracking;

/// <summary>
///     Aggregates multiple <see cref="IFlushableEventTracker" /> instances and delegates tracking and flush calls.
/// </summary>
internal class EventTrackerAggregator : IFlushableEventTracker
{
    #region Fields

    /// <summary>
    /// The sequence is enumerated again on every Track and FlushAsync call, so a lazy sequence is
    /// re-evaluated each time.
    /// </summary>
    private readonly IEnumerable<IFlushableEventTracker> _eventTrackers;

    #endregion

    #region Constructors

    /// <summary>
    ///     Initializes a new instance of the <see cref="EventTrackerAggregator" /> class.
    /// </summary>
    /// <param name="eventTrackers">The event trackers.</param>
    public EventTrackerAggregator(IEnumerable<IFlushableEventTracker> eventTrackers)
    {
        Check.NotNull(eventTrackers, nameof(eventTrackers));
        _eventTrackers = eventTrackers;
    }

    #endregion

    #region IEventTracker Members

    /// <summary>
    ///     Tracks an event.
    /// </summary>
    /// <param name="eventMetadata">The event metadata.</param>
    /// <param name="payload">The event payload.</param>
    public void Track(EventMetadata eventMetadata, IReadOnlyDictionary<string, object?> payload)
    {
        // Trackers run in sequence; if one throws, the ones after it never see this event.
        foreach (var eventTracker in _eventTrackers)
            eventTracker.Track(eventMetadata, payload);
    }

    #endregion

    #region IFlushableEventTracker Members

    /// <summary>
    ///     Flushes the aggregated event trackers asynchronously.
    /// </summary>
    /// <returns>
    ///     A <see cref="Task" /> representing the asynchronous operation.
    /// </returns>
    public async Task FlushAsync()
    {
        // Flush in parallel
        var tasks = new List<Task>();

        // All flushes start before any is awaited, so one slow tracker does not hold up the
        // others; WhenAll faults if any of them fails.
        foreach (var eventTracker in _eventTrackers)
            tasks.Add(eventTracker.FlushAsync());

        // Wait for completion
        await Task.WhenAll(tasks)
                  .ConfigureAwait(false);
    }

    #endregion
}
