using System;

// The public faces of the service manager's values; NativeMethods holds the raw enums with the same
// values, and ServiceUtility casts between the two.
namespace Calvotor.Sdk.Setup.Actions.Interop
{
    [Flags]
    public enum SCManagerAccessRights : uint
    {
        Connect = 0x0001,
        CreateService = 0x0002,
        EnumerateService = 0x0004,
        /// <summary>
        /// AllAccess already holds the Connect, CreateService and EnumerateService bits, so it
        /// grants each of them.
        /// </summary>
        AllAccess = 0xF003F,
    }

    [Flags]
    public enum ServiceAccessRights : uint
    {
        QueryConfig = 0x0001,
        ChangeConfig = 0x0002,
        QueryStatus = 0x0004,
        Start = 0x0010,
        Stop = 0x0020,
        Delete = 0x10000,
        /// <summary>
        /// This covers every right above, Delete included, since 0xF0000 contains 0x10000.
        /// </summary>
        AllAccess = 0xF01FF,
    }

    [Flags]
    public enum ServiceType : uint
    {
        KernelDriver = 0x01,
        FileSystemDriver = 0x02,
        Win32OwnProcess = 0x10,
        Win32ShareProcess = 0x20,
    }

    /// <summary>
    /// This enum is not Flags, so exactly one start type applies at a time.
    /// </summary>
    public enum ServiceStartType : uint
    {
        BootStart = 0,
        SystemStart = 1,
        AutoStart = 2,
        DemandStart = 3,
        Disabled = 4,
    }

    public enum ServiceErrorControlType : uint
    {
        Ignore = 0,
        Normal = 1,
        Severe = 2,
        Critical = 3,
    }

    /// <summary>
    /// Numbering starts at 1, so an unset field (0) matches no named state.
    /// </summary>
    public enum ServiceState : uint
    {
        Stopped = 1,
        StartPending = 2,
        StopPending = 3,
        Running = 4,
        ContinuePending = 5,
        PausePending = 6,
        Paused = 7,
    }

    [Flags]
    public enum ServiceControlsAccepted : uint
    {
        None = 0,
        Stop = 0x01,
        PauseContinue = 0x02,
        Shutdown = 0x04,
    }

    [Flags]
    public enum ServiceFlags : uint
    {
        None = 0,
        RunsInSystemProcess = 0x1,
    }

    public enum ServiceConfigOption : uint
    {
        SERVICE_CONFIG_FAILURE_ACTIONS = 2,
    }

    public enum ServiceFailureActionType : uint
    {
        None = 0,
        Restart = 1,
        Reboot = 2,
        RunCommand = 3,
    }
}
