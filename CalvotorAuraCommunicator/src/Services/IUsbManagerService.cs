/*
 * Manages USB settings and the device whitelist by value, where ICommunicationService passes the
 * same structs by ref. Attached and whitelisted devices come back as read-only collections.
 */
using Calvotor.Aura.Communicator.Communication.Models;
using System.Collections.ObjectModel;

namespace Calvotor.Aura.Communicator.Services
{
    public interface IUsbManagerService
    {
        void SetUSBSetting(USBManagerData usbManagerSetting);

        void SetUSBWhitelist(USBDeviceData attachedUSB, string usbName);

        void DeleteUSBWhitelist(USBDeviceData[] deleteUSB, int count);

        USBManagerData GetUSBSetting();

        ReadOnlyCollection<USBDeviceData> GetAttachedUSB();

        ReadOnlyCollection<USBDeviceData> GetWhitelistedUSB();

        int GetUnfilteredAttachedUsbsCount();
    }
}
