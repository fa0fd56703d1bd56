/*
 * Read-only description of a device, exposing its identifying and hardware fields as strings.
 */
using Foundation.ErrorTracking.Sentry;

namespace Foundation.ErrorTracking.Sentry
{
    public interface ISentryDevice
    {
        string DeviceHash { get; }
        string Name { get; }
        string Model { get; }
        string Manufacturer { get; }
        string ScreenResolution { get; }
    }
}
