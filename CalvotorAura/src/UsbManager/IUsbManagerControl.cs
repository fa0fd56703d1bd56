using System.Collections.ObjectModel;
using Calvotor.Aura.Communicator.Communication.Models;

namespace Calvotor.Aura.UsbManager
{
    /// <summary>
    /// The USB protection settings and the trusted USB drives the engine keeps.
    /// </summary>
    public interface IUsbManagerControl
    {
        void SetUsbSetting(USBManagerData usbManagerData);

        USBManagerData GetUsbSetting();

        ReadOnlyCollection<USBDeviceData> GetAttachedUSB();

        ReadOnlyCollection<USBDeviceData> GetWhitelistedUSB();

        void SetUsbWhitelist(USBDeviceData usbDevice, string usbName);

        /// <summary>
        /// count is the number of entries of usbDevices to remove.
        /// </summary>
        void DeleteUsbWhitelist(USBDeviceData[] usbDevices, int count);

        int GetUnfilteredAttachedUsbsCount();
    }
}
