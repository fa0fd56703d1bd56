/*
 * Immutable record pairing a process name and unsigned id with a file path.
 */
namespace Calvotor.Aura.Scanner.OnAccessScan
{
    internal record RansomwareScanItem(
        string ProcessName,
        uint ProcessId,
        string File);
}
