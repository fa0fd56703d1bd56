/*
 * Provides the shared base for event trackers that enrich event payloads and then hand them to an
 * injected record tracker. Derived classes implement Track and call UpdateProperties, which runs
 * the payload through the EventBuilders chain and returns a new dictionary. Flushing is delegated
 * to the record tracker. Dispose flushes synchronously and DisposeAsync flushes asynchronously.
 * Both swallow BackendApiException and set the shared _disposed flag, so a second disposal of
 * either kind skips the flush.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Foundation.Tracking.Distribution.Events;

namespace Foundation.Tracking.Abstraction;

public abstract class EventTrackerBase : IFlushableEventTracker
{
    private readonly IEventRecordTracker _eventRecordTracker;

    private bool _disposed;

    /// <summary>
    /// Starts with only the global-properties builder; derived types may replace the sequence
    /// through init, and builders run in enumeration order.
    /// </summary>
    protected IEnumerable<IEventBuilder> EventBuilders { get; init; }

    protected abstract bool IsEnabled { get; init; }

    protected EventTrackerBase(
        IEventBuilder globalPropertiesEventBuilder,
        IEventRecordTracker eventRecordTracker)
    {
        Annotations.Check.NotNull(globalPropertiesEventBuilder);
        Annotations.Check.NotNull(eventRecordTracker);

        EventBuilders = [globalPropertiesEventBuilder];

        _eventRecordTracker = eventRecordTracker;
    }

    #region implement IEventTracker

    /// <inheritdoc />
    public abstract void Track(EventMetadata eventMetadata, IReadOnlyDictionary<string, object> payload);

    #endregion

    #region implement IFlushableEventTracker

    public Task FlushAsync() => _eventRecordTracker.FlushAsync();

    #endregion

    #region Implement IDisposable and IAsyncDisposable

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing)
    {
        if (_disposed == false)
        {
            if (disposing)
            {
                try
                {
                    // Blocks on the asynchronous flush because this path cannot await.
                    FlushAsync().GetAwaiter().GetResult();
                }
                catch (BackendApiException)
                {
                    // Error happened to avoid call trace in dispose
                }
            }

            // Set only after the flush returns or throws BackendApiException; any other exception
            // propagates and leaves the tracker undisposed.
            _disposed = true;
        }
    }

    public async ValueTask DisposeAsync()
    {
        try
        {
            await DisposeAsyncCore().ConfigureAwait(false);
        }
        catch (BackendApiException)
        {
            // Error happened to avoid call trace in dispose
        }

        GC.SuppressFinalize(this);
    }

    protected virtual async ValueTask DisposeAsyncCore()
    {
        if (!_disposed)
        {
            try
            {
                await FlushAsync().ConfigureAwait(false);
            }
            catch (BackendApiException)
            {
                // Error happened to avoid call trace in dispose
            }

            _disposed = true;
        }
    }

    #endregion

    protected Dictionary<string, object> UpdateProperties(
        string eventName,
        IReadOnlyDictionary<string, object> payload)
    {
        Annotations.Check.NotNull(payload);

        IReadOnlyDictionary<string, object> extendedPayload = payload;

        // Each builder receives the previous builder's output, so later builders see properties
        // added by earlier ones.
        foreach (var eventBuilder in EventBuilders)
        {
            extendedPayload = eventBuilder.UpdateProperties(eventName, extendedPayload);
        }

        // Copies the result into a new mutable dictionary, so the caller's changes never reach the
        // builders' returned dictionaries.
        var rt = new Dictionary<string, object>();

        foreach (var keyValuePair in extendedPayload)
        {
            rt.Add(keyValuePair.Key, keyValuePair.Value);
        }

        return rt;
    }
}
