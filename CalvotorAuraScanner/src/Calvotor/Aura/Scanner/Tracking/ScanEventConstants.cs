namespace Calvotor.Aura.Scanner.Tracking
{
    /// <summary>
    /// Action names of the scanners' tracking events.
    /// </summary>
    internal static class ScanEventConstants
    {
        public const string FileScanResultAction = "file_scan_result";
    }
}
