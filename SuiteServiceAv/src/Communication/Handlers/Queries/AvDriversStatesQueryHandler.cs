/*
 * Reports the states of the two on-access drivers by copying them from IAvDriversStatesInfo into
 * an AvDriversStatesResponse at the moment of each query; the query and caller are not inspected.
 */
using System.Threading.Tasks;
using Suite.Common.Av.Communication.Queries;
using Foundation.Annotations;
using Foundation.Composition;
using Foundation.Rpc;
using Foundation.Rpc.Server;

namespace Suite.Service.Av.Communication.Handlers.Queries;

internal sealed class AvDriversStatesQueryHandler : Handler<Query, AvDriversStatesQuery>, IQueryHandler
{
    private readonly IAvDriversStatesInfo m_driversStatesInfo;

    public AvDriversStatesQueryHandler(IAvDriversStatesInfo driversStatesInfo)
    {
        Check.NotNull(driversStatesInfo, nameof(driversStatesInfo));
        m_driversStatesInfo = driversStatesInfo;
    }

    /// <inheritdoc />
    public Task<Response> HandleAsync(Query query, ICallerIdentity callerIdentity)
    {
        return Task.FromResult<Response>
        (
            new AvDriversStatesResponse
            {
                OnAccessMiniFilterDriverState = m_driversStatesInfo.OnAccessMiniFilterDriverState,
                OnAccessSecurityEnhancementDriverState = m_driversStatesInfo.OnAccessSecurityDriverState
            }
        );
    }
}
