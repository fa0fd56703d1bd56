/*
 * Defines the enums and structs exchanged with the native scan and live-update libraries, so each
 * member's numeric value and each struct's field layout must match the native side. Several enums
 * add second names for existing values so that different callers can use their own vocabulary
 * without new codes. Such aliases share the number and cannot be told apart at run time.
 */
using System;
using System.Runtime.InteropServices;

namespace Calvotor.Aura.Communicator.Communication.Models
{
    /// <summary>
    /// Status codes of a file scan. Members count up from Success at 0 unless a value is set.
    /// </summary>
    public enum ScanFileResult : int
    {
        Success,
        FileNotFound,
        NoAccess,
        DllNotLoaded,
        FunRefNotFound,
        ScanFailed,
        ScanCancelled,
        NoCallbackAssigned,

        SkipUnknowType, /* 8 */
        SkipExtension,
        SkipKnowType,
        SkipCompress,
        SkipSizeLimit,
        SkipLocalDB,
        UnknownArchiveFormat,
        ScanFileSafeDigiCertInst,
        ScanFileSafeDigiCert,
        /// <summary>
        /// Jumps to 88, so SkipFileDisposition is 89 and the on-access verdicts run from Ok at 90
        /// to CloudInternetProblem at 102. Adding a member above any of these renumbers everything
        /// after it.
        /// </summary>
        SkipScanPaused = 88,
        SkipFileDisposition,

        // On-access verdicts of the scan engine, after the on-demand codes.
        Ok,
        Denied,
        Analyzed,
        Skipped,
        Ignored,
        TimeoutReached,
        FileFormatNotSupported,
        InsufficientDiskSpace,
        LowBattery,
        EcsTimeout,
        QuarantineFailure,
        PdmFailure,
        CloudInternetProblem,

        // The same codes under the names the scanner instances use.
        ETR_Success = Success,
        ETR_GenericFailure = ScanFailed,
        /// <summary>
        /// ETR_Quarantined is 89 and ETR_FileExcluded is 9, so a result named this way is the same
        /// code as SkipFileDisposition or SkipExtension.
        /// </summary>
        ETR_Quarantined = SkipFileDisposition,
        ETR_FileExcluded = SkipExtension,
        ETR_TimeoutReached = TimeoutReached,
        ETR_FileFormatNotSupported = FileFormatNotSupported,
        ETR_InsufficientDiskSpace = InsufficientDiskSpace,
        ETR_LowBattery = LowBattery,
        ETR_ECS_Timeout = EcsTimeout,
        ETR_QuarantineFailure = QuarantineFailure,
        ETR_PdmFailure = PdmFailure,
        ETR_CloudInternetProblem = CloudInternetProblem,
    }

    /// <summary>
    /// Result of the native InitializeScanner; INITIALIZE_SUCCESS is another name for 0.
    /// </summary>
    public enum ScanInitializeStatus : int
    {
        Success,
        Failed,
        ScanDllAlreadyLoaded,
        DBPathNotFound,
        Exception,
        ScanDllLoadingFailed,
        ScanDllFunRefFailed,
        INITIALIZE_SUCCESS = Success
    }

    public enum ScanDeInitializeStatus : int
    {
        Success,
        Failed,
        Exception,
        ScanDllNotLoaded,
        ScanDllFunRefNotFound,
        ALLOW_UNLOAD_SUCCESS = Success
    }

    /// <summary>
    /// There are only three distinct values: Own and ScheduledOnDemand are 0, ImmediateScan is 1
    /// and DeferScanOnClose is 2.
    /// </summary>
    public enum ScannerCallType : int
    {
        NormalCall,
        CreateCall,
        ExecuteCall,
        Own = NormalCall,
        ScheduledOnDemand = NormalCall,
        ImmediateScan = CreateCall,
        DeferScanOnClose = ExecuteCall
    }

    /// <summary>
    /// Passed by reference to the native ScanFile; Abort is 1.
    /// </summary>
    public enum ScanState : int
    {
        None,
        Abort
    }

    public enum ScanDetectionSource : int
    {
        None,
        Eicar,
        LocalDB,
        FileSig,
        FullFileSig,
        WhiteDB,
        VirusDB,
        VirusPoly,
        ML,
        Yara,
        VirusIcon,
        VirusDigicert,
        RLScan,
        NonPEScan,
        Ransom,
        ExcludeExtDB,
        MACFileSig,
        AVModule,
    }

    public enum ScannerType : int
    {
        OnAccess,
        OnDemand,
        /// <summary>
        /// A background scan, skipped rather than held while scanning is paused.
        /// </summary>
        Idle
    }

    internal enum RealTimeSnoozeTimer : int
    {
        Disable,
        PauseHours,
        PauseDay,
        NoTimer
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    internal struct WscSettingInfo
    {
        /// <summary>
        /// ByValTStr makes a fixed inline buffer of 260 UTF-16 characters; a longer string is cut
        /// short, leaving room for the terminator.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public string ProductName;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public string RemediationPath;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    internal struct LiveUpdateOption
    {
        /// <summary>
        /// Passed by value to the native StartLiveUpdate.
        /// </summary>
        internal uint Internet;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    internal struct LiveUpdateInfo
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public string LastLiveUpdateDate;
    }

    public enum UpdateMergeStatus
    {
        Success,
        Failed,
        LowDiskSpace,
        ServerVersionMissing,
        UpdateIniMissing
    }

    /// <summary>
    /// Returned by the native CheckForRansomware. The aliases below reuse values 0 to 4; for
    /// example, Suspicious and NeedTerminate are both 1.
    /// </summary>
    public enum RansomwareDetectionType
    {
        Undetected = 0,
        TerminateOnly = 1,
        TerminateWithQuarantine = 2,
        ProcessInjection = 3,
        ScannerNotInitialized = 4,

        // The same codes under the names the ransomware scanners use.
        None = Undetected,
        NotDetected = Undetected,
        NeedTerminate = TerminateOnly,
        Suspicious = TerminateOnly,
        NeedQuarantine = TerminateWithQuarantine,
        Detected = TerminateWithQuarantine,
        NeedRealtimeCheck = ProcessInjection,
        ToolFailed = ScannerNotInitialized,
    }

    /// <summary>
    /// Values are set explicitly in hex and are not sequential; Execute, Write and Create are other
    /// names for them.
    /// </summary>
    public enum TypeOfCall : uint
    {
        FExecute = 0x0001,
        FNewFile = 0x000D,
        CCreate = 0x0015,
        Execute = FExecute,
        Write = FNewFile,
        Create = CCreate
    }

    /// <summary>
    /// Returned by StartUSBMonitoring and StopUSBMonitoring; Success is 0 and the rest count up to
    /// AlreadyStopped at 5.
    /// </summary>
    public enum USBMonitorStatus : int
    {
        Success = 0,
        Failed,
        Stopped,
        DelegateFailed,
        AlreadyRunning,
        AlreadyStopped,
    }

    public enum UpdateMessages
    {
        None,
        FileCount,
        FileCountUpdate,
        UpToDate,
        DownloadError,
        DiskSizeError,
        DbDownloading,
        VpDownloading,
        UpdateVersionDownloading,
        ProductDownloading,
        DbPartDownloaded,
        UpdateVersionPartDownloaded,
        DbDownloaded,
        UpdateVersionDownloaded,
        FailedToUpdate,
        DownloadSuccess,
        DbDownloadedError,
        ProductDownloadedError,
        VirusDownloadedError,
        ProductDownloaded,
        VirusDownloaded,
        FinishUpdate,
        DbUpdate,
        PatchUpdate,
        DbPatchUpdate
    }
}
