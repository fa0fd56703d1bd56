/*
 * Fallback plugin built on the general record factory. Its empty Feature matches only events whose
 * source name is an empty string, and it keeps the default black lists.
 */
using Foundation.Tracking.AuraPlatform.Abstraction;
namespace Foundation.Tracking.AuraPlatform.Internal;
internal class PlatformEventTrackerGeneralPlugin : PlatformEventTrackerPluginBase
{
    public PlatformEventTrackerGeneralPlugin(IPlatformEventRecordGeneralFactory eventRecordFactory)
        : base(eventRecordFactory)
    {
    }
    public override string Feature => string.Empty;
}
