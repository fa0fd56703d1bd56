/*
 * Declares contracts and shared string constants for an event tracking pipeline, with no
 * implementations. An event is described by EventMetadata plus a string-keyed property dictionary.
 * Separate interfaces cover serializing that dictionary to bytes, adding properties before
 * tracking, turning an event name and property bag into an EventRecord, sending record batches to
 * a backend, and flushing tracked events asynchronously. The constant classes give callers shared
 * keys for common event names and property names.
 */
using System;
using System.Collections.Generic;

namespace Foundation.Tracking
{
    public interface IEventDataSerializer
    {
        /// <summary>
        /// Turns an event's property dictionary into a byte array; the byte format is left to each
        /// implementation.
        /// </summary>
        byte[] Serialize(IReadOnlyDictionary<string, object> eventData);
    }
    public static class CommonEventNames
    {
        public const string ApiRequest = "api_request";
        public const string ApiResponse = "api_response";
        public const string OtherReport = "other_report";
        public const string UIView = "ui_view";
        public const string UIClick = "ui_click";
    }
    public interface IEventTracker
    {
        void Track(EventMetadata eventMetadata, IReadOnlyDictionary<string, object> payload);
    }
    public interface IMetaEventTracker
    {
        /// <summary>
        /// forcedMetadata defaults to null, so callers may pass only the event instance; the class
        /// constraint rules out value types as events.
        /// </summary>
        void Track<TEvent>(TEvent instance, EventMetadata forcedMetadata = null)
            where TEvent : class;
    }
    public interface IFlushableEventTracker : IEventTracker
    {

        /// <summary>
        /// Returns a Task so callers can await the flush before continuing.
        /// </summary>
        System.Threading.Tasks.Task FlushAsync();
    }
    public static class CommonEventPropertyNames
    {
        public const string ChannelNumber = "channel_number";
        public const string UcrExperiments = "ucr_experiments";
        public const string Experiments = "experiments";
        public const string SeqNo = "seq_no";
        public const string Time = "time";
        public const string Notes = "notes";
    }
}

namespace Foundation.Tracking.Abstraction
{
    using Foundation.Tracking;
    using System.Collections.Generic;
    using System.Threading.Tasks;

    public interface IBackendApi
    {
        /// <summary>Backend interface to send event records.</summary>
        /// <param name="eventRecords">A list of event records to be sent.</param>
        Task SendReportAsync(IReadOnlyCollection<EventRecord> eventRecords);
        /// <summary>
        /// Takes the same record collection as SendReportAsync but runs synchronously and returns
        /// void.
        /// </summary>
        void CheckCanSendReport(IReadOnlyCollection<EventRecord> eventRecords);
    }
    public interface IEventRecordFactory
    {
        EventRecord Create(string eventName, IReadOnlyDictionary<string, object> propertyBag);
    }
    public interface IEventRecordTracker
    {

        void Track(EventRecord record);
        Task FlushAsync();
    }
}

namespace Foundation.Tracking.Declarative
{
    using Foundation.Tracking;
    public interface IEventMetadataProvider
    {
        EventMetadata GetEventMetadata<T>() where T : class;
        EventMetadata GenerateEventMetadata<T>() where T : class;
    }
}

namespace Foundation.Tracking.Distribution.Events
{
    using System.Collections.Generic;

    public interface IEventBuilder
    {
        /// <summary>
        /// Receives an event name with its property bag and returns a read-only dictionary of
        /// properties for that event.
        /// </summary>
        IReadOnlyDictionary<string, object> UpdateProperties(
            string eventName, IReadOnlyDictionary<string, object> propertiesBag);
    }

    public interface IGlobalPropertyAppender
    {
        void AddGlobalProperty(string name, object value);
    }
}

namespace Foundation.Tracking.Web
{
    using System;

    public interface IHttpMessageTrackingService
    {
        /// <summary>
        /// The returned HttpRequestEvent is the argument that TrackHttpResponse or TrackHttpError
        /// takes, linking each outcome to its request.
        /// </summary>
        HttpRequestEvent TrackHttpRequest(string eventSource, Uri requestUri);

        HttpResponseEvent TrackHttpResponse(HttpRequestEvent requestEventData);

        HttpResponseEvent TrackHttpError(HttpRequestEvent requestEventData, string errorMessage);
    }
}
