/*
 * Exposes a read-only tracking identifier string to analytics consumers.
 */
using Vpn.Common.Sdk.Analytics;

namespace Vpn.Common.Sdk.Analytics;

public interface IAnalyticsInfo
{
    string TrackingId { get; }
}
