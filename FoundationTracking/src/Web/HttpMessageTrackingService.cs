/*
 * Records each HTTP call as a pair of tracking events sent through the injected IMetaEventTracker.
 * TrackHttpRequest builds a request event, tracks it and returns it. The caller must keep that
 * event and later pass it to TrackHttpResponse or TrackHttpError. Both of those build a response
 * event that copies the request's id, source and reason and measures the elapsed time, then track
 * it.
 */
using System;
using Foundation.Annotations;

namespace Foundation.Tracking.Web;

internal sealed class HttpMessageTrackingService : IHttpMessageTrackingService
{
    private readonly IMetaEventTracker _eventTracker;

    /// <summary>
    ///     Initializes a new instance of the <see cref="HttpMessageTrackingService" /> class.
    /// </summary>
    /// <param name="eventTracker">The event tracker.</param>
    public HttpMessageTrackingService(IMetaEventTracker eventTracker)
    {
        _eventTracker = Check.NotNull(eventTracker, nameof(eventTracker));
    }

    #region IHttpMessageTrackingService Members

    /// <summary>
    ///     Tracks the http request.
    /// </summary>
    /// <param name="eventSource">The reason for the HTTP request.</param>
    /// <param name="requestUri">The requested URI.</param>
    public HttpRequestEvent TrackHttpRequest(string eventSource, Uri requestUri)
    {
        Check.NotEmpty(eventSource, nameof(eventSource));
        Check.NotNull(requestUri, nameof(requestUri));

        var requestEvent = CreateEvent(eventSource, requestUri);

        // Track send request event
        Track(requestEvent);

        return requestEvent;
    }

    /// <summary>
    ///     Tracks the HTTP response.
    /// </summary>
    /// <param name="requestEvent">The request event.</param>
    /// <returns>An event reflecting the response.</returns>
    public HttpResponseEvent TrackHttpResponse(HttpRequestEvent requestEvent)
    {
        Check.NotNull(requestEvent, nameof(requestEvent));

        // Error code 0 with an empty description marks a successful response; TrackHttpError uses
        // code 1 with the caller's message instead.
        var responseEvent = UpdateEvent(requestEvent, 0, string.Empty);

        // Track
        Track(responseEvent);
        return responseEvent;
    }

    /// <summary>
    ///     Tracks the HTTP error.
    /// </summary>
    /// <param name="requestEvent">The request event.</param>
    /// <param name="errorMessage">The error message.</param>
    public HttpResponseEvent TrackHttpError(HttpRequestEvent requestEvent, string errorMessage)
    {
        Check.NotNull(requestEvent, nameof(requestEvent));

        var responseEvent = UpdateEvent(requestEvent, 1, errorMessage);
        Track(responseEvent);

        return responseEvent;
    }

    #endregion

    #region Auxillary

    private static HttpRequestEvent CreateEvent(string eventSource, Uri requestUri)
    {
        var time = DateTimeOffset.UtcNow;
        var unixTime = time.ToUnixTimeMilliseconds();

        // RequestId is a new GUID string that later links the response event to this request.
        // Reason is the URI's absolute path with leading and trailing slashes trimmed, so
        // "/api/orders/" becomes "api/orders".
        var requestEvent = new HttpRequestEvent
                           {
                               RequestId = Guid.NewGuid().ToString(),
                               Source = eventSource,
                               Reason = requestUri.AbsolutePath.Trim('/'),
                               Timestamp = unixTime
                           };

        return requestEvent;
    }

    private static HttpResponseEvent UpdateEvent(
        HttpRequestEvent requestEvent, int errorCode, string errorDescription)
    {
        // Duration is wall-clock milliseconds since the request's Timestamp; a request stamped
        // 1000 and a response stamped 1250 give 250.
        var timestamp = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();

        var responseEvent = new HttpResponseEvent
                            {
                                RequestId = requestEvent.RequestId,
                                Source = requestEvent.Source,
                                Reason = requestEvent.Reason,
                                Timestamp = timestamp,
                                Duration = timestamp - requestEvent.Timestamp,
                                ErrorCode = errorCode,
                                ErrorDescription = errorDescription
                            };

        return responseEvent;
    }

    /// <summary>
    /// The generic parameter keeps the static event type, HttpRequestEvent or HttpResponseEvent. It
    /// is passed on to IMetaEventTracker.Track&lt;TEvent&gt;, which resolves metadata by that type.
    /// </summary>
    private void Track<TEvent>(TEvent httpEvent) where TEvent : class
    {
        _eventTracker.Track(httpEvent);
    }

    #endregion
}
