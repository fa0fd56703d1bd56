/*
 * Names the ignore event "threat_ignore" and reuses the shared ThreatEvent payload.
 */
using Foundation.Tracking.Declarative;

namespace Suite.Service.Av.Reporting.Threat
{
    [EventMetadata("threat_ignore")]
    public class ThreatIgnoreEvent : ThreatEvent { }
}
