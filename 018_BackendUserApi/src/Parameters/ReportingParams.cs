/*
 * Bundles an event id, a target URI and prepared HTTP string content for a reporting call. Unlike
 * the other parameter types it has no response mapper, and all three values are marked for the
 * ToString text.
 */
using Backend.UserApi.Attributes;
using Backend.UserApi.Extensions;
using System.Net.Http;

namespace Backend.UserApi.Parameters
{
    public class ReportingParams
    {
        #region Properties

        [ParamName("event_id")]
        [StringifyIncluded]
        public string EventId => _eventId;

        [ParamName("request_uri")]
        [StringifyIncluded]
        public System.Uri RequestUri => _requestUri;

        [StringifyIncluded]
        [ParamName("content")]
        public StringContent Content => _content;

        #endregion

        private readonly string _eventId = default;

        private readonly System.Uri _requestUri = default;

        private readonly System.Net.Http.StringContent _content = default;

        /// <summary>
        /// The constructor stores the caller's URI and content objects as given, so later changes
        /// to them are seen through these properties.
        /// </summary>
        public ReportingParams(string eventId, System.Uri requestUri, System.Net.Http.StringContent content)
        {
            _eventId = eventId;
            _requestUri = requestUri;
            _content = content;
        }

        public override string ToString() => this.AttributesToString();
    }
}
