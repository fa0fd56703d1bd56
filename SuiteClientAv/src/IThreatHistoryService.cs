/*
 * Reads the threat history as one response and deletes chosen ThreatItemInfo entries, both
 * asynchronously.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Suite.Common.Av.Communication;
using Suite.Common.Av.Communication.Queries;

namespace Suite.Client.Av
{
    public interface IThreatHistoryService
    {
        Task<ThreatsHistoryResponse> GetThreatHistoryAsync();

        Task DeleteThreatHistoryAsync(IEnumerable<ThreatItemInfo> threatItemInfos);
    }
}
