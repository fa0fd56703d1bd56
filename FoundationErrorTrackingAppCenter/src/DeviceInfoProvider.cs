using System;
using Foundation.ErrorTracking.AppCenter.Model;

namespace Foundation.ErrorTracking.AppCenter
{
    /// <summary>
    /// Describes this device once, on first use.
    /// </summary>
    internal sealed class DeviceInfoProvider : IDeviceInfoProvider
    {
        private readonly Lazy<Device> _device = new Lazy<Device>(() => new DeviceBuilder().Build());

        public Device DeviceInfo => _device.Value;
    }
}
