using System;
using System.Collections.Generic;
using Suite.Common.Av;
using Suite.Common.Av.Communication;

namespace Suite.Service.Av.History
{
    /// <summary>
    /// The finished scans of each scan type, and removal of threats from them.
    /// </summary>
    public interface IScanHistorian
    {
        IEnumerable<ScanInfo> GetHistory(ScanType scanType, DateTimeOffset from);

        bool DeleteHistoryItems(IEnumerable<ThreatItemInfo> scanInfos);
    }
}
