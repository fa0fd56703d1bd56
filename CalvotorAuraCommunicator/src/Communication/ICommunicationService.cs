/*
 * Wraps the native scan, live-update, USB and self-protection entry points behind one interface
 * whose methods mirror the NativeMethods declarations almost one to one. Scanner setup comes in a
 * pair, InitializeScanner before scanning and DeinitializeScanner after, and USB monitoring
 * likewise has Start and Stop calls. List-setting methods take an array with a separate count, and
 * each Clear method empties the matching list.
 */
using Calvotor.Aura.Communicator.Communication.Models;
using Foundation.Common;
using System.Collections.ObjectModel;
using System.Security.Permissions;

namespace Calvotor.Aura.Communicator.Communication
{
    internal interface ICommunicationService
    {
        void InitializeScanner();
        void DeinitializeScanner();
        /// <summary>
        /// The native ScanFile takes its ScanState by reference; here it arrives wrapped in Ref,
        /// and ScanState has only None and Abort.
        /// </summary>
        ScanFileResult ScanFile(ScanInfo scanInfo, NativeMethods.ScanFileStatusDelegate scanStatusCallback, Ref<ScanState> scanState);
        int StartLiveUpdate(NativeMethods.LiveUpdateStatusDelegate updateStatus, LiveUpdateOption updateOption);
        UpdateMergeStatus StartMergeProcess();
        bool StopLiveUpdate();
        void GetLastLiveUpdateDate(ref LiveUpdateInfo liveUpdateData);
        bool Login();
        bool Logout();
        bool IsLoggedIn();
        bool EnableDebugLogging();
        bool DisableDebugLogging();
        bool IsDebugLoggingEnabled();
        void SetUSBSetting(ref USBManagerData usbManagerSetting);
        void GetUSBSetting(ref USBManagerData usbManagerSetting);
        ReadOnlyCollection<USBDeviceData> GetAttachedUSB();
        ReadOnlyCollection<USBDeviceData> GetWhitelistedUSB();
        int GetUnfilteredAttachedUsbsCount();
        void SetUSBWhitelist(ref USBDeviceData attachedUSB, string usbName);
        /// <summary>
        /// The count is passed alongside the array because the native DeleteUSBWhiteListData takes
        /// both.
        /// </summary>
        void DeleteUSBWhitelist(ref USBDeviceData[] deleteUSB, int count);
        USBMonitorStatus StartUSBMonitoring(NativeMethods.USBScanCallbackDelegate usbScanCallback);
        USBMonitorStatus StopUSBMonitoring();
        RansomwareDetectionType CheckForRansomware(string processPath, string filePath, out ScanFileStatus scanStatusData);
        bool SetProtectPaths(ConfigEntries[] paths, int pathsCount);
        bool SetProtectProcessIDs(uint[] arrPID, int count);
        bool SetTrustedDirPaths(ConfigEntries[] paths, int pathsCount);
        bool SetProtectProcessPaths(ConfigEntries[] configEntries, int pathsCount);
        bool EnableSelfProtection();
        bool DisableSelfProtection();
        bool SetProtectRegistries(ConfigEntries[] configEntries, int pathsCount);
        bool SetTrustedProcessPaths(ConfigEntries[] configEntries, int pathsCount);
        bool ClearProtectedList();
        bool ClearProtectedRegistryList();
        bool ClearProtectedProcessList();
        bool ClearTrustedProcessPaths();
    }
}
