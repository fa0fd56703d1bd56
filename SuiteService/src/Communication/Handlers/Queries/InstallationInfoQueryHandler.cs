/*
 * Returns the install time and last update time from IInstallationInfo without doing any
 * asynchronous work.
 */
using Foundation.Annotations;
using Foundation.Rpc;
using Foundation.Rpc.Server;
using Foundation.Update;
using Suite.Common.Communication.Queries;
using System.Threading.Tasks;

namespace Suite.Service.Communication.Handlers.Queries
{
    internal sealed class InstallationInfoQueryHandler : Handler<Query, InstallationInfoQuery>, IQueryHandler
    {
        public InstallationInfoQueryHandler(IInstallationInfo installationInfo)
        {
            _installationInfo = Check.NotNull(installationInfo, nameof(installationInfo));
        }

        public Task<Response> HandleAsync(Query query, ICallerIdentity callerIdentity)
        {
            var infoResponse = new InstallationInfoResponse()
            {
                InstallationDateTime = _installationInfo.InstallationTime,
                UpdateDateTime = _installationInfo.LastUpdateTime
            };

            // The values are read synchronously, so an already completed task is returned. The
            // type argument makes the result a Task<Response> rather than a
            // Task<InstallationInfoResponse>.
            return Task.FromResult<Response>(infoResponse);
        }

        private readonly IInstallationInfo _installationInfo;
    }
}
