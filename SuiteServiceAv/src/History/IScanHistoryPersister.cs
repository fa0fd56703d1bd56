using System.Collections.Generic;
using Suite.Common.Av;

namespace Suite.Service.Av.History
{
    /// <summary>
    /// Loads and stores the history of one scan type.
    /// </summary>
    internal interface IScanHistoryPersister
    {
        IEnumerable<ScanInfo> Load();

        void Persist(IReadOnlyCollection<ScanInfo> scanHistory);
    }
}
