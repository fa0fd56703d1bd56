using Suite.Common.Av;

namespace Suite.Service.Av.History
{
    /// <summary>
    /// Gives the persister of each scan type.
    /// </summary>
    internal interface IScanHistoryPersisterFactory
    {
        IScanHistoryPersister GetPersister(ScanType scanType);
    }
}
