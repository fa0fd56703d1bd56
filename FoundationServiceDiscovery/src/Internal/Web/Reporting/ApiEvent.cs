/*
 * Reports configuration API calls as tracked events. A report object is created per request: its
 * constructor builds and tracks a request event and starts a stopwatch. Error or Success later
 * tracks a response event, which copies the request's identifying values and adds the elapsed time
 * and the outcome. A reporting service creates these reports from a shared event tracker.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using NLog;

namespace Foundation.ServiceDiscovery.Internal.Web.Reporting
{
    /// <summary>
    /// These fields are common to request and response events; the JSON names on them are the keys
    /// the tracker serializes.
    /// </summary>
    public class SdApiEvent
    {
        [JsonProperty("api_id")]
        public Guid Id { get; set; }

        [JsonProperty("source")]
        public string Source { get; set; }

        [JsonProperty("server_domain")]
        public string ServerDomain { get; set; }

        [JsonProperty("reason")]
        public string Reason { get; set; }

        [JsonProperty("api_content")]
        public Dictionary<string, object> ContentMetadata { get; set; }

        public SdApiEvent()
        {
            // An empty dictionary by default, so callers can add entries without a null check.
            ContentMetadata = new Dictionary<string, object>();
        }
    }

    internal sealed partial class SdApiReport : ISdApiReport
    {
        private readonly SdApiEvent apiEvent;
        private readonly Foundation.Tracking.IMetaEventTracker eventTracker;
        private readonly Foundation.Common.ValueStopwatch sw;

        public SdApiReport(
            Foundation.Tracking.IMetaEventTracker eventTracker,
            Uri baseAddress,
            Newtonsoft.Json.Linq.JObject requestBody,
            Foundation.Common.Reason reason)
        {
            Foundation.Annotations.Check.NotNull(eventTracker, nameof(eventTracker));
            Foundation.Annotations.Check.NotNull(requestBody, nameof(requestBody));
            Foundation.Annotations.Check.NotNull(reason, nameof(reason));

            this.eventTracker = eventTracker;

            var request = new SdApiRequest();
            request.Reason = Foundation.Tracking.ReasonExtensions.ToReportingFormat(reason);
            // Because the class is sealed, GetType().Name always gives the report's own type name.
            request.Source = GetType().Name;
            request.Id = Guid.NewGuid();
            // Authority is the host, plus the port when it is not the scheme's default; a null
            // base address yields an empty string.
            request.ServerDomain = baseAddress?.Authority ?? string.Empty;
            request.ContentMetadata = new Dictionary<string, object>
            {
                { "body", requestBody }
            };

            this.apiEvent = request;

            // The stopwatch starts before the request is tracked, so response durations include
            // the time spent tracking the request.
            this.sw = Foundation.Common.ValueStopwatch.StartNew();
            this.eventTracker.Track(request);
        }

        public void Error(Exception exception)
        {
            Foundation.Annotations.Check.NotNull(exception, nameof(exception));
            var response = CreateResponse();
            response.ErrorDescription = exception.Message;
            response.ErrorCode = 1;
            // The error codes are: 2 for an HTTP channel failure with status 500 or higher, 3 for
            // a timeout below that, and 1 for everything else. For example, a 503 gives 2, while a
            // 404 wrapping a TimeoutException gives 3.
            if (exception is Foundation.Common.Web.HttpChannelException httpChannelException)
            {
                // If ResponseMetadata or StatusCode is null, the lifted comparison is false and
                // control falls to the timeout check.
                if (httpChannelException.ResponseMetadata?.StatusCode >= System.Net.HttpStatusCode.InternalServerError)
                {
                    response.ErrorCode = 2;
                }
                else if (httpChannelException.InnerException is TimeoutException)
                {
                    response.ErrorCode = 3;
                }
            }

            this.eventTracker.Track(response);
        }

        public void Success(Newtonsoft.Json.Linq.JObject responseBody, bool isInTunnel)
        {
            var response = CreateResponse();

            if (responseBody != null)
            {
                // The body is deep-cloned so that stripping nodes for the report does not alter
                // the response body the caller holds.
                var body = (Newtonsoft.Json.Linq.JObject)responseBody.DeepClone();
                StripRecordStoresForReporting(body);

                response.ContentMetadata.Add("body", body);
            }

            response.IsInTunnel = isInTunnel ? 1 : 0;

            this.eventTracker.Track(response);
        }

        /// <summary>
        /// A response event carrying the request's values and the time since the report began.
        /// </summary>
        private SdApiResponse CreateResponse()
        {
            var response = new SdApiResponse();
            // The copied Id is the same for the request and response events, so both carry one Id,
            // along with the reason, source and domain.
            CopyApiEventValues(this.apiEvent, response);
            // The response carries its own content (the response body), not the request's.
            response.ContentMetadata = new Dictionary<string, object>();
            // The cast truncates the duration to whole milliseconds: 12.9 ms is reported as 12.
            response.DurationMilliseconds = (long)this.sw.Elapsed.TotalMilliseconds;

            return response;
        }

        private static void StripRecordStoresForReporting(Newtonsoft.Json.Linq.JToken e)
        {
            // The recursive JSONPath matches a rule_store property under any value object at any
            // depth. ToArray snapshots the matches before any are removed, so the tree is not
            // changed while it is being enumerated.
            foreach (var v in e.SelectTokens("$..value.rule_store").ToArray())
            {
                // Removing the parent JProperty deletes both the key and its value, not just the
                // value.
                var par = v.Parent as Newtonsoft.Json.Linq.JProperty;
                par?.Remove();
            }
        }

        private static void CopyApiEventValues(SdApiEvent e, SdApiEvent o)
        {
            o.Reason = e.Reason;
            o.ContentMetadata = e.ContentMetadata;
            o.Id = e.Id;
            o.ServerDomain = e.ServerDomain;
            o.Source = e.Source;
        }
    }

    internal sealed class SdApiReportingService : ISdApiReportingService
    {
        private readonly Foundation.Tracking.IMetaEventTracker eventTracker;

        public SdApiReportingService(Foundation.Tracking.IMetaEventTracker eventTracker)
        {
            Foundation.Annotations.Check.NotNull(eventTracker, nameof(eventTracker));
            this.eventTracker = eventTracker;
        }

        public ISdApiReport BeginReport(Uri baseAddress, Newtonsoft.Json.Linq.JObject requestBody, Foundation.Common.Reason reason)
        {
            // Each call creates a new report, and that report tracks its request event
            // immediately.
            return new SdApiReport(this.eventTracker, baseAddress, requestBody, reason);
        }
    }

    [Foundation.Tracking.Declarative.EventMetadata("api_request")]
    public class SdApiRequest : SdApiEvent
    {
        public SdApiRequest() { }
    }

    [Foundation.Tracking.Declarative.EventMetadata("api_response")]
    public class SdApiResponse : SdApiEvent
    {
        /// <summary>
        /// 1代表true,其他代表false
        /// </summary>
        [JsonProperty("sd_in_tunnel")]
        public int IsInTunnel { get; set; }

        [JsonProperty("duration")]
        public long DurationMilliseconds { get; set; }

        [JsonProperty("error_code")]
        public int ErrorCode { get; set; }

        [JsonProperty("error")]
        public string ErrorDescription { get; set; }

        public SdApiResponse() { }
    }
}
