/*
 * Exposes one device name string for platform event tracking.
 */
namespace Foundation.Tracking.AuraPlatform.Abstraction
{
    public interface IPlatformEventDeviceNameProvider
    {
        string DeviceName { get; }
    }
}
