/*
 * Returns the scheduled scans for the scan type named in a ScanScheduleQuery by asking the scan
 * scheduler for its operations and projecting each one to its rule.
 */
using System.Linq;
using System.Threading.Tasks;
using Suite.Common.Av;
using Suite.Common.Av.Communication.Queries;
using Suite.Common.Scheduling;
using Suite.Service.Scheduling;
using Foundation.Annotations;
using Foundation.Composition;
using Foundation.Rpc;
using Foundation.Rpc.Server;
using Foundation.Common.Extensions;

namespace Suite.Service.Av.Communication.Handlers.Queries;

internal sealed class ScanScheduleQueryHandler : Handler<Query, ScanScheduleQuery>, IQueryHandler
{
    private readonly IScanScheduler m_scanScheduler;

    public ScanScheduleQueryHandler(IScanScheduler scanScheduler)
    {
        Check.NotNull(scanScheduler, nameof(scanScheduler));
        m_scanScheduler = scanScheduler;
    }

    /// <inheritdoc />
    public Task<Response> HandleAsync(Query query, ICallerIdentity callerIdentity)
    {
        // The scan type is taken from the query after it is treated as a ScanScheduleQuery through
        // the base handler's AsHandleable.
        var scanType = AsHandleable(query)
           .ScanType;
        // The operations collection is read twice, once for the rules and once for Count, so Count
        // equals the length of the Schedule array.
        var operations = m_scanScheduler.GetSchedule(scanType);

        return Task.FromResult<Response>
        (
            new ScanScheduleResponse
            {
                Schedule = operations.Select(operation => operation.Rule)
                                    .ToArray(),
                Count = operations.Count
            }
        );
    }
}
