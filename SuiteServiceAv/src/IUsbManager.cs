using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Suite.Common.Av.Communication;

namespace Suite.Service.Av;

/// <summary>
/// USB protection: the drive event last seen, the settings and the device whitelist kept by the
/// engine.
/// </summary>
public interface IUsbManager
{
    event EventHandler USBScanEvent;

    USBScanElements Item { get; }

    void SaveUsbSetting(UsbSettingElements element);

    void UpdateUsbSetting(UsbSettingElements element);

    UsbSettingElements GetUsbSettingFromEngine();

    ReadOnlyCollection<USBElements> GetAttachedUSBFromEngine();

    ReadOnlyCollection<USBElements> GetWhitelistedUSBFromEngine();

    void SetUsbWhitelist(USBElements element, string usbName);

    void DeleteUsbWhitelist(ObservableCollection<USBElements> deleteUsb, int count);

    void UpdateWhitelistedUSB(IReadOnlyCollection<USBElements> whitelistedUsb);

    void UpdateTemporaryUsbWhitelist(IReadOnlyCollection<USBElements> temporaryList);

    int GetUnfilteredAttachedUsbsCountAsync();
}
