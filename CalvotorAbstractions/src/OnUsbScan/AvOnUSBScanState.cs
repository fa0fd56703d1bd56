/*
 * Lists USB scan states; Inactive is zero, so a default value reads as Inactive.
 */
namespace Calvotor.Abstractions.OnUsbScan;

public enum AvOnUSBScanState
{
    Inactive,

    Scanning
}
