using System.Collections.ObjectModel;
using Calvotor.Aura.Communicator.Communication.Models;
using Calvotor.Aura.Communicator.Services;
using Foundation.Annotations;

namespace Calvotor.Aura.UsbManager
{
    /// <summary>
    /// Hands the USB settings and trusted drives to the engine's USB manager service.
    /// </summary>
    internal sealed class UsbManagerControl : IUsbManagerControl
    {
        private readonly IUsbManagerService _usbManagerService;

        public UsbManagerControl(IUsbManagerService usbManagerService)
        {
            Check.NotNull(usbManagerService, nameof(usbManagerService));

            _usbManagerService = usbManagerService;
        }

        /// <summary>
        /// Each method hands its arguments to the engine's service unchanged and adds no checks or
        /// locking.
        /// </summary>
        public void SetUsbSetting(USBManagerData usbManagerData) => _usbManagerService.SetUSBSetting(usbManagerData);

        public USBManagerData GetUsbSetting() => _usbManagerService.GetUSBSetting();

        public ReadOnlyCollection<USBDeviceData> GetAttachedUSB() => _usbManagerService.GetAttachedUSB();

        public ReadOnlyCollection<USBDeviceData> GetWhitelistedUSB() => _usbManagerService.GetWhitelistedUSB();

        public void SetUsbWhitelist(USBDeviceData usbDevice, string usbName) => _usbManagerService.SetUSBWhitelist(usbDevice, usbName);

        /// <summary>
        /// count is not compared with usbDevices.Length here.
        /// </summary>
        public void DeleteUsbWhitelist(USBDeviceData[] usbDevices, int count) => _usbManagerService.DeleteUSBWhitelist(usbDevices, count);

        public int GetUnfilteredAttachedUsbsCount() => _usbManagerService.GetUnfilteredAttachedUsbsCount();
    }
}
