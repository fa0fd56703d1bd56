/*
 * Reports when the last full scan finished by reading the whole Full-scan history from the scan
 * historian and taking the end time of the last entry that completed.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Suite.Common.Av.Communication.Queries;
using Suite.Service.Av.History;
using Calvotor.Aura;
using Calvotor.Common;
using Suite.Common.Av;
using Foundation.Annotations;
using Foundation.Composition;
using Foundation.Rpc;
using Foundation.Rpc.Server;
using Suite.Service.Av.Settings;

namespace Suite.Service.Av.Communication.Handlers.Queries;

internal sealed class MachineProtectionStateQueryHandler : Handler<Query, MachineProtectionStateQuery>, IQueryHandler
{
    private readonly IScanHistorian m_scanHistorian;

    public MachineProtectionStateQueryHandler(IScanHistorian scanHistorian)
    {
        Check.NotNull(scanHistorian, nameof(scanHistorian));
        m_scanHistorian = scanHistorian;
    }

    /// <inheritdoc />
    public Task<Response> HandleAsync(Query query, ICallerIdentity callerIdentity)
    {
        // Passing DateTimeOffset.MinValue asks for history from the earliest possible time.
        // LastOrDefault follows the order the historian returns, so for [Completed ending T1, then
        // a non-completed entry ending T2] the result is T1. An empty history, or one with no
        // completed entries, makes the ?. chain give null, and LastFullScanTime is null.
        return Task.FromResult<Response>
        (
            new MachineProtectionStateResponse
            {
                LastFullScanTime = m_scanHistorian.GetHistory(ScanType.Full, DateTimeOffset.MinValue)
                                                  .LastOrDefault(info => info.Result == ScanResult.Completed)?
                                                  .EndTime
            }
        );
    }
}
