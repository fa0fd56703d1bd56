namespace Calvotor.Aura.Scanner.OnAccessScan
{
    /// <summary>
    /// A file scanner whose scans are on-access ones.
    /// </summary>
    internal interface IOnAccessFileScannerInstance : IFileScannerInstance
    {
    }
}
