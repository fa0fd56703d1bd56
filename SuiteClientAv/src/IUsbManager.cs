/*
 * Reads and saves USB settings, lists attached and whitelisted USB devices, counts unfiltered
 * attached drives, and adds or deletes whitelist entries, all asynchronously through query
 * response types.
 */
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Suite.Common.Av.Communication;
using Suite.Common.Av.Communication.Queries;


namespace Suite.Client.Av
{
    public interface IUsbManager
    {
        Task<bool> SaveUsbSettingsAsync(UsbSettingElements element);

        Task<UsbManagerResponse> GetUsbSettingsAsync();

        Task<AttachedUSBResponse> GetAttachedUsbAsync();

        Task<bool> SetUSBWhiteListAsync(USBElements element, string usbName);

        Task<bool> DeleteUSBWhiteListDataAsync(ObservableCollection<USBElements> deleteUsb, int count);

        Task<AttachedUSBResponse> GetWhitelistedUsbAsync();

        Task<AttachedUSBDrivesCountResponse> GetUnfilteredAttachedUsbsCountAsync();
    }
}
