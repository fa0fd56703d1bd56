using Foundation.ErrorTracking.AppCenter.Model;

namespace Foundation.ErrorTracking.AppCenter
{
    /// <summary>
    /// The device description that every log carries.
    /// </summary>
    internal interface IDeviceInfoProvider
    {
        Device DeviceInfo { get; }
    }
}
