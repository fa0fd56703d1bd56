namespace Calvotor.Aura.Scanner.OnDemandScan
{
    /// <summary>
    /// A file scanner whose scans are on-demand ones.
    /// </summary>
    internal interface IOnDemandFileScannerInstance : IFileScannerInstance
    {
    }
}
