/*
 * Answers a SystemDrivesQuery by asking the drive paths provider for the system drives on each
 * call and returning them unchanged in a SystemDrivesResponse.
 */
using System.Threading.Tasks;
using Suite.Common.Av.Communication;
using Suite.Common.Av.Communication.Queries;
using Foundation.Annotations;
using Foundation.Composition;
using Foundation.Rpc;
using Foundation.Rpc.Server;

namespace Suite.Service.Av.Communication.Handlers.Queries;

public class SystemDrivesQueryHandler : Handler<Query, SystemDrivesQuery>, IQueryHandler
{
    private readonly IDrivePathsProvider m_drivePathsProvider;

    public SystemDrivesQueryHandler(IDrivePathsProvider drivePathsProvider)
    {
        m_drivePathsProvider = drivePathsProvider;
    }

    /// <inheritdoc />
    public Task<Response> HandleAsync(Query query, ICallerIdentity callerIdentity)
    {
        // The list is fetched fresh on each query rather than cached in the handler.
        var drives = m_drivePathsProvider.GetSystemDrives();

        return Task.FromResult<Response>(new SystemDrivesResponse()
                                         {
                                             SystemDrives = drives,
                                         });
    }
}
