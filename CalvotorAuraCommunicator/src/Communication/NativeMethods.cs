using Calvotor.Aura.Communicator.Communication.Models;
using System.Runtime.InteropServices;

namespace Calvotor.Aura.Communicator.Communication
{
    /// <summary>
    /// All entry points use StdCall, and the enum return types must match the native integer values
    /// member for member.
    /// </summary>
    internal static class NativeMethods
    {
        /// <summary>
        /// Perform all initializations related to On-Access scanning.
        /// </summary>
        [DllImport(ExternDll.BkComDll, CallingConvention = CallingConvention.StdCall)]
        internal static extern ScanInitializeStatus InitializeScanner();


        /// <summary>
        /// Performs all De-Initializations related to On-Access scanning.
        /// </summary>
        [DllImport(ExternDll.BkComDll, CallingConvention = CallingConvention.StdCall)]
        internal static extern ScanDeInitializeStatus DeinitializeScanner();

        /// <summary>
        /// Performs all Initializations related to Ransomware monitoring.
        /// </summary>
        [DllImport(ExternDll.BkComDll, CallingConvention = CallingConvention.StdCall)]
        internal static extern bool InitializeRansomScanner();

        /// <summary>
        /// Performs all De-Initializations related to Ransomware monitoring.
        /// </summary>
        [DllImport(ExternDll.BkComDll, CallingConvention = CallingConvention.StdCall)]
        internal static extern bool DeInitializeRansomScanner();

        /// <summary>
        /// Post login activity, will get called after user logs by providing correct password in login
        /// window
        /// </summary>
        [DllImport(ExternDll.BkComDll, EntryPoint ="Login", CallingConvention = CallingConvention.StdCall)]
        internal static extern bool Login();

        /// <summary>
        /// Performs log out by removing password from windows registry
        /// </summary>
        [DllImport(ExternDll.BkComDll, CallingConvention = CallingConvention.StdCall)]
        internal static extern bool LogOut();

        /// <summary>
        /// Returns the registration status of the product, registered or not
        /// </summary>
        [DllImport(ExternDll.BkComDll, CallingConvention = CallingConvention.StdCall)]
        internal static extern bool GetProductRegStatus(ref ProductState productState);

        /// <summary>
        /// Scans a file and perfoms necessary cleaning steps
        ///</summary>
        [DllImport(ExternDll.BkComDll, CallingConvention = CallingConvention.StdCall)]
        internal static extern ScanFileResult ScanFile(
                                            ScanInfo scanInfo,
                                            ScanFileStatusDelegate scanStatus,
                                            ref ScanState scanState);

        /// <summary>
        /// Starts the live update process
        /// </summary>
        [DllImport(ExternDll.LiveUpdateDll, CallingConvention = CallingConvention.StdCall)]
        internal static extern int StartLiveUpdate(
                                                LiveUpdateStatusDelegate updateStatus,
                                                LiveUpdateOption updateOption);

        /// <summary>
        /// Starts merge operation after successful live update
        /// </summary>
        [DllImport(ExternDll.LiveUpdateDll, CallingConvention = CallingConvention.StdCall)]
        internal static extern UpdateMergeStatus StartMergeProcess();

        /// <summary>
        /// Stops the live update process
        /// </summary>
        [DllImport(ExternDll.LiveUpdateDll, CallingConvention = CallingConvention.StdCall)]
        internal static extern bool StopLiveUpdate();

        /// <summary>
        /// Get the last successfull live update date.
        /// </summary>
        [DllImport(ExternDll.LiveUpdateDll, CallingConvention = CallingConvention.StdCall)]
        internal static extern void GetLastLiveUpdateDate(ref LiveUpdateInfo liveUpdateData);

        /// <summary>
        /// Delegates passed to native code must stay referenced by managed code for as long as
        /// native code may call them, or the garbage collector can reclaim them and the callback
        /// faults.
        /// </summary>
        internal delegate void LiveUpdateStatusDelegate(LiveUpdateStatusData liveUpdateStatusData);

        /// <summary>
        /// The status struct is marshalled by value into the callback, so changes made inside the
        /// callback do not return to native code.
        /// </summary>
        internal delegate void ScanFileStatusDelegate(ScanFileStatus objScanStatusData);

        /// <summary>
        /// Returns whether the product authority has the access to the current user about the log file or
        /// not.
        /// </summary>
        [DllImport(ExternDll.BkComDll, CallingConvention = CallingConvention.StdCall)]
        internal static extern bool EnableDebugLogging();

        /// <summary>
        /// Set Authority  access for Regular User to  EGUI and Communicator log Directory.
        /// </summary>
        [DllImport(ExternDll.BkComDll, CallingConvention = CallingConvention.StdCall)]
        internal static extern bool DisableDebugLogging();

        /// <summary>
        /// Returns whether the product is enabled for debugging or not.It is used to enable log level
        /// between INFO and DEBUG in Product trace logger during load time.
        /// </summary>
        [DllImport(ExternDll.BkComDll, CallingConvention = CallingConvention.StdCall)]
        internal static extern bool IsDebugLoggingEnabled();

        /// <summary>
        /// Returns the Ransomware detection status.
        /// </summary>
        [DllImport(ExternDll.BkComDll, CallingConvention = CallingConvention.StdCall,
            CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern RansomwareDetectionType CheckForRansomware(string processPath, string filePath, out ScanFileStatus scanStatusData);

        /// <summary>
        /// Service function that is used to start the USB Monitoring.
        /// </summary>
        [DllImport(ExternDll.BkComDll, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        internal static extern USBMonitorStatus StartUSBMonitoring(USBScanCallbackDelegate scanCallback);

        /// <summary>
        /// Service function that is used to Stop the USB Monitoring.
        /// </summary>
        [DllImport(ExternDll.BkComDll, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        internal static extern USBMonitorStatus StopUSBMonitoring();

        /// <summary>
        /// Service function that is used to GetUSBSettings.
        /// </summary>
        [DllImport(ExternDll.BkComDll, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        internal static extern void GetUSBSettings(ref USBManagerData USBSettings);

        /// <summary>
        /// Service function that is used to SetUSBSettings.
        /// </summary>
        [DllImport(ExternDll.BkComDll, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        internal static extern void SetUSBSettings(ref USBManagerData USBSettings);

        /// <summary>
        /// Service function that is used to Get attached USB list.
        /// </summary>
        [DllImport(ExternDll.BkComDll, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        internal static extern void GetUSBAttachedList([In, Out] USBDeviceData[] pAttachedUSB, int ipAttachedUSBSize);

        /// <summary>
        /// Service function that is used to Get attached USB List Count
        /// </summary>
        [DllImport(ExternDll.BkComDll, CallingConvention = CallingConvention.StdCall)]
        internal static extern int GetAttachedUSBCount();

        /// <summary>
        /// Service function that Whitelist the attached USB.
        /// </summary>
        [DllImport(ExternDll.BkComDll, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        internal static extern int WhiteListUSB(ref USBDeviceData pAttachedUSB, string strName);

        /// <summary>
        /// Service function that Get Already Whitelisted USB List.
        /// </summary>
        [DllImport(ExternDll.BkComDll, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        internal static extern int GetUSBWhiteListData([In, Out] USBDeviceData[] pAttachedUSB, int ipWhitelistcount);

        /// <summary>
        /// Service function that Delete the already Whitelisted USB.
        /// </summary>
        [DllImport(ExternDll.BkComDll, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        internal static extern int DeleteUSBWhiteListData([In, Out] USBDeviceData[] pAttachedUSB, int iAttachedUSBCnt);

        /// <summary>
        /// gets usb white list count
        /// </summary>
        [DllImport(ExternDll.BkComDll, CallingConvention = CallingConvention.StdCall)]
        internal static extern int GetUSBWhiteListDataCnt();

        //SP Methods

        /// <summary>
        /// Sets Protected directory Path
        /// </summary>   
        /// <param name="paths">Protected Path to be added.</param>
        /// <param name="protectedPathLength">Length of the Protected Path array to be added.</param>
        /// <returns>status of whether the operation was a success or not</returns>
        [DllImport(ExternDll.BkComDll, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        internal static extern bool SetProtectPaths([In, Out] ConfigEntries[] paths, int protectedPathLength);

        /// <summary>
        /// Sets the exe paths whose processes should be protected from external tampering.
        /// </summary>
        /// <param name="paths">Exe paths that needs protection.</param>
        /// <param name="protectedPathLength">Length of the paths length input.</param>
        /// <returns>success or failure whether the paths are set to protect</returns>
        [DllImport(ExternDll.BkComDll, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        internal static extern bool SetProtectProcessPaths([In, Out] ConfigEntries[] paths, int protectedPathLength);

        /// <summary>
        /// Service function that SetProtectProcessIDs
        /// </summary>
        /// <param name="arrPID">List of Process IDs to Protect.</param>
        /// <param name="count">Total List Length</param>
        /// <returns>Status of SetPrtectionPID</returns>
        [DllImport(ExternDll.BkComDll, CallingConvention = CallingConvention.StdCall)]
        internal static extern bool SetProtectProcessIDs(uint[] arrPID, int count);

        /// <summary>
        /// Set input directory/ file paths which should be ignored when accessed.
        /// </summary>
        /// <param name="paths">List of directory paths.</param>
        /// <param name="ignorePathLength">Length of the array.</param>
        /// <returns>Success or failure</returns>
        [DllImport(ExternDll.BkComDll, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        internal static extern bool SetTrustedDirPaths([In, Out] ConfigEntries[] paths, int ignorePathLength);

        /// <summary>
        /// Disable AU self protection
        /// </summary>
        [DllImport(ExternDll.BkComDll, CallingConvention = CallingConvention.StdCall)]
        internal static extern bool DisableSelfProtection();

        /// <summary>
        /// Enable AU self protection
        /// </summary>
        [DllImport(ExternDll.BkComDll, CallingConvention = CallingConvention.StdCall)]
        internal static extern bool EnableSelfProtection();

        /// <summary>
        /// Sets Protected Registry Path
        /// </summary>   
        /// <param name="paths">Protected Path to be added.</param>
        /// <param name="protectedPathLength">Length of the Protected Path array to be added.</param>
        /// <returns>status of whether the operation was a success or not</returns>
        [DllImport(ExternDll.BkComDll, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        internal static extern bool SetProtectRegistries([In, Out] ConfigEntries[] paths, int protectedPathLength);

        /// <summary>
        /// Sets list of process exe paths that needs to be excluded from protection mechanism.
        /// </summary>
        /// <param name="exePaths">List of process paths</param>
        /// <param name="pathsCount">count of process paths</param>
        /// <returns>success or failure whether the paths are set to exclude</returns>
        [DllImport(ExternDll.BkComDll, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        internal static extern bool SetTrustedProcessPaths(ConfigEntries[] exePaths, int pathsCount);

        /// <summary>
        /// Clears the Protect Paths list
        /// </summary>
        /// <returns>Success or failure</returns>
        [DllImport(ExternDll.BkComDll, CallingConvention = CallingConvention.StdCall)]
        internal static extern bool ClearProtectedList();

        /// <summary>
        /// Clears the protected registries list
        /// </summary>
        /// <returns>Success or failure</returns>
        [DllImport(ExternDll.BkComDll, CallingConvention = CallingConvention.StdCall)]
        internal static extern bool ClearProtectedRegistryList();

        /// <summary>
        /// Clears the protected exe paths
        /// </summary>
        /// <returns>Success or failure</returns>
        [DllImport(ExternDll.BkComDll, CallingConvention = CallingConvention.StdCall)]
        internal static extern bool ClearProtectedProcessList();

        /// <summary>
        /// Clears the trusted exe paths
        /// </summary>
        /// <returns>Success or failure</returns>
        [DllImport(ExternDll.BkComDll, CallingConvention = CallingConvention.StdCall)]
        internal static extern bool ClearTrustedProcessPaths();

        /// <summary>
        /// This function will be called by UI process to receive scan status, detection data as call back.
        /// </summary>
        /// <param name="scanData">Structure contains scan data</param>
        internal delegate void USBScanCallbackDelegate(USBScanActionData scanData);
    }
}
