/*
 * Extends the shared API event with response details: tunnel state, duration in milliseconds, and
 * an error code with its description. EventMetadata tags the interface with the api_response event
 * name.
 */
using Foundation.Common;
using Foundation.Common.Data.Declarative;
using Foundation.Tracking;
using Foundation.Tracking.Declarative;

namespace Foundation.ServiceDiscovery.Internal.Web.Reporting
{
    [EventMetadata("api_response")]
    public interface ISdApiResponse : ISdApiEvent, IMetaEvent<ISdApiResponse>
    {
        /// <summary>
        /// The tunnel flag is an int rather than a bool, so it is carried as a number.
        /// </summary>
        [PropertyMetadata("sd_in_tunnel")]
        int IsInTunnel { get; set; }

        [PropertyMetadata("duration")]
        long DurationMilliseconds { get; set; }

        [PropertyMetadata("error_code")]
        int ErrorCode { get; set; }

        [PropertyMetadata("error")]
        string ErrorDescription { get; set; }

    }
}
