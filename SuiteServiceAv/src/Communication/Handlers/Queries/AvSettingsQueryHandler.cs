/*
 * Answers an AvSettingsQuery with the current post-scan actions from the settings service: whether
 * to shut down after a scan or a scheduled scan, and whether to log off after a scan.
 */
using System.Threading.Tasks;
using Suite.Common.Av.Communication.Queries;
using Suite.Service.Av.History;
using Suite.Service.Av.Settings;
using Foundation.Annotations;
using Foundation.Composition;
using Foundation.Rpc;
using Foundation.Rpc.Server;

namespace Suite.Service.Av.Communication.Handlers.Queries;

internal sealed class AvSettingsQueryHandler : Handler<Query, AvSettingsQuery>, IQueryHandler
{
    private readonly IAvSettingsService m_avSettingsService;

    public AvSettingsQueryHandler(IAvSettingsService avSettingsService)
    {
        // A null check is done once at construction, so each query can read the settings service
        // directly.
        Check.NotNull(avSettingsService, nameof(avSettingsService));
        m_avSettingsService = avSettingsService;
    }

    /// <inheritdoc />
    public Task<Response> HandleAsync(Query query, ICallerIdentity callerIdentity)
    {
        // The three flags are read at call time and copied into the response, so the caller gets a
        // snapshot; later changes to the settings service are not reflected in a response already
        // returned.
        return Task.FromResult<Response>
        (
            new AvSettingsResponse
            {
                ShutdownAfterScan = m_avSettingsService.ShutdownAfterScan,
                ShutdownAfterScheduleScan = m_avSettingsService.ShutdownAfterScheduleScan,
                LogOffAfterScan = m_avSettingsService.LogOffAfterScan
            }
        );
    }
}
