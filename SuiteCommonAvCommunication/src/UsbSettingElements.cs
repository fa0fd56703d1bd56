/*
 * Immutable record holding nine integer USB settings, each set once by the constructor and read
 * through get-only properties; as a record, two instances are equal when all nine values match.
 */
using System;

namespace Suite.Common.Av.Communication;
/// <summary>
///     Wrapper around usb data that is transferred using a DTO elements for lists
/// </summary>
[Serializable]
public record UsbSettingElements
{
    /// <summary>
    /// All nine parameters are int, so swapping two arguments at a call site still compiles.
    /// </summary>
    public UsbSettingElements(int scanremovable, int automanualscan, int totalBlock, int read, int activityLog, int autorunInfBlock, int write, int execute, int usbWhitelist)
    {
        ScanRemovableChecked = scanremovable;
        AutoManualScan = automanualscan;
        TotalBlock = totalBlock;
        Read = read;
        ActivityLog = activityLog;
        AutorunInfBlock = autorunInfBlock;
        Write = write;
        Execute = execute;
        UsbWhitelist = usbWhitelist;
    }

    /// <summary>
    /// Filled from the scanremovable parameter.
    /// </summary>
    public int ScanRemovableChecked { get; }

    public int AutoManualScan { get; }

    public int TotalBlock { get; }

    public int Read { get; }

    public int ActivityLog { get; }

    public int AutorunInfBlock { get; }

    public int Write { get; }

    public int Execute { get; }

    public int UsbWhitelist { get; }
}
