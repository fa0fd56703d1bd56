/*
 * Gives internal SDK code a read-only property that returns an event tracker.
 */
using Foundation.Tracking;

namespace Vpn.Common.Sdk.Tracking;

internal interface IEventTrackerProvider
{
    IEventTracker Tracker { get; }
}
