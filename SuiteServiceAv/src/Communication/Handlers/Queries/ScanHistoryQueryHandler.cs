/*
 * Builds a scan-history summary across every ScanType. It collects each type's history from the
 * scan historian, then derives totals for threats and scanned files, the latest scan date, the
 * latest non-sandbox scan date, and whether the latest scan was scheduled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Suite.Common.Av;
using Suite.Common.Av.Communication.Queries;
using Suite.Service.Av.History;
using Calvotor.Aura;
using Calvotor.Common;
using Foundation.Annotations;
using Foundation.Composition;
using Foundation.Rpc;
using Foundation.Rpc.Server;
using Suite.Service.Av.Settings;

namespace Suite.Service.Av.Communication.Handlers.Queries;

internal sealed class ScanHistoryQueryHandler : Handler<Query, ScanHistoryQuery>, IQueryHandler
{
    private readonly IScanHistorian m_scanHistorian;
    /// <summary>
    /// This is a deferred query over an array captured once in the constructor; it is enumerated
    /// again on each HandleAsync call.
    /// </summary>
    private readonly IEnumerable<ScanType> m_scanTypes;

    public ScanHistoryQueryHandler(IScanHistorian scanHistorian)
    {
        Check.NotNull(scanHistorian, nameof(scanHistorian));
        m_scanHistorian = scanHistorian;

        // Enum.GetValues returns one entry per name, so two names sharing a value would repeat;
        // Distinct makes sure each type's history is fetched once and not counted twice in the
        // totals.
        m_scanTypes = Enum.GetValues(typeof(ScanType))
                          .Cast<ScanType>()
                          .Distinct();
    }

    /// <inheritdoc />
    public Task<Response> HandleAsync(Query query, ICallerIdentity callerIdentity)
    {
        // Materialised once because the list is enumerated three times below.
        var infos = m_scanTypes
                   .SelectMany(GetHistory)
                    .ToList();

        // Sandbox scans are left out, so LastManualScanDate covers only the other scan types.
        var lastManualScan = infos.Where(x => x.ScanType != ScanType.SandBox)
                                  .OrderByDescending(x => x.EndTime)
                                  .FirstOrDefault();

        var lastScan = infos.OrderByDescending(x => x.EndTime)
                            .FirstOrDefault();

        // Sums in long from a (0, 0) seed, so empty history gives zeros; for scans with (3
        // threats, 100 files) and (1, 50) the result is (4, 150). ThreatsFound is reported as the
        // resolved count.
        var (threatsResolvedCount, filesScannedCount) = infos.Select(info => (info.ThreatsFound, info.FilesScannedCount))
                                    .Aggregate((0L, 0L), (a, b) => (a.Item1 + b.Item1, a.Item2 + b.Item2));

        return Task.FromResult<Response>
        (
            new ScanHistoryResponse
            {
                ThreatsResolvedCount = threatsResolvedCount,
                FilesScannedCount = filesScannedCount,
                LastManualScanDate = lastManualScan?.EndTime ?? DateTimeOffset.MinValue,
                LastScanDate = lastScan?.EndTime ?? DateTimeOffset.MinValue,
                IsScheduledScan = lastScan?.ActionMetadata.Reason.Name == AntivirusReason.Schedule.Name
            }
        );
    }

    private IEnumerable<ScanInfo> GetHistory(ScanType scanType) => m_scanHistorian.GetHistory(scanType, DateTimeOffset.MinValue);
}
