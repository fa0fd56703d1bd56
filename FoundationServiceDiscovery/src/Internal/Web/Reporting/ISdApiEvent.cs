/*
 * Declares the properties shared by service discovery API tracking events: an identifier, source,
 * server domain, reason and a bag of content metadata. Each PropertyMetadata attribute gives the
 * field name its property is tagged with.
 */
using Foundation.Common;
using Foundation.Common.Data;
using Foundation.Common.Data.Declarative;
using Foundation.Tracking;
using System;

namespace Foundation.ServiceDiscovery.Internal.Web.Reporting
{
    public interface ISdApiEvent
    {
        [PropertyMetadata("api_id")]
        Guid Id { get; set; }

        [PropertyMetadata("source")]
        string Source { get; set; }

        [PropertyMetadata("server_domain")]
        string ServerDomain { get; set; }
        
        [PropertyMetadata("reason")]
        string Reason { get; set; }

        [PropertyMetadata("api_content")]
        DynamicBag ContentMetadata { get; set; }
        
    }
}
