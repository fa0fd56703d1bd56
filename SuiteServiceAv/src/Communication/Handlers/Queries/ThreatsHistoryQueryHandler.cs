/*
 * Builds a flat threat history from the stored scans of every ScanType. For each type it asks the
 * historian for scans since DateTimeOffset.MinValue, keeps the scans that found at least one
 * threat, orders them with the latest EndTime first, and emits one ThreatItemInfo per threat,
 * stamped with its scan's StartTime and ScanType.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Rpc;
using Foundation.Rpc.Server;
using Suite.Common.Av;
using Suite.Common.Av.Communication;
using Suite.Common.Av.Communication.Queries;
using Suite.Service.Av.History;

namespace Suite.Service.Av.Communication.Handlers.Queries
{
    internal sealed class ThreatsHistoryQueryHandler : Handler<Query, ThreatsHistoryQuery>, IQueryHandler
    {
        private readonly IScanHistorian _scanHistorian;
        private readonly IEnumerable<ScanType> _scanTypes;

        public ThreatsHistoryQueryHandler(IScanHistorian scanHistorian)
        {
            Check.NotNull(scanHistorian, nameof(scanHistorian));
            _scanHistorian = scanHistorian;
            // Distinct drops enum members that share a value, so no type's history is fetched
            // twice. Cast and Distinct are deferred and run again on each query.
            _scanTypes = Enum.GetValues(typeof(ScanType)).Cast<ScanType>().Distinct();
        }

        public Task<Response> HandleAsync(Query query, ICallerIdentity callerIdentity)
        {
            // ToList makes every GetHistory call before any filtering. OrderByDescending is
            // stable, so scans with equal EndTime keep the historian's order.
            var scanInfoItems =
                _scanTypes
                    .SelectMany(scanType => _scanHistorian.GetHistory(scanType, DateTimeOffset.MinValue))
                    .ToList()
                    .Where(x => x.Threats.Any())
                    .OrderByDescending(x => x.EndTime);

            var response = new ThreatsHistoryResponse();

            // For example, scan A ending at 10:00 with two threats and scan B ending at 12:00 with
            // one give B's threat first, then A's two in stored order. If no scan found a threat,
            // the list is empty.
            foreach (var scanInfo in scanInfoItems)
            {
                foreach (var threatInfo in scanInfo.Threats.Select(x =>
                    new ThreatItemInfo(x.Name, x.OriginalLocation, scanInfo.StartTime, scanInfo.ScanType)))
                {
                    response.ThreatHistoryInfo.Add(threatInfo);
                }
            }

            return Task.FromResult<Response>(response);
        }
    }
}
