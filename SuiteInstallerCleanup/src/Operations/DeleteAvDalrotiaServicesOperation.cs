using System.Collections.Generic;

using Microsoft.Extensions.Logging;

using Suite.Installer.Cleanup.Reboot;
using Suite.Installer.Cleanup.Service;

using Foundation.SystemInstallation.Executor;

namespace Suite.Installer.Cleanup.Operations
{
    /// <summary>
    /// Removes these services in list order; none of them is allowed to fail its stop.
    /// </summary>
    internal sealed class DeleteAvDalrotiaServicesOperation : DeleteServiceOperationBase
    {
        #region Properties

        protected override IEnumerable<(string name, bool stop)> Services { get; } = new (string, bool)[]
        {
            (
                ServiceName: "AMSElamDriver",
                AllowStopFailure: false
            ),
            (
                ServiceName: "AMSProtectedService",
                AllowStopFailure: false
            ),
            (
                ServiceName: "avgntflt",
                AllowStopFailure: false
            ),
            (
                ServiceName: "avipbb",
                AllowStopFailure: false
            ),
            (
                ServiceName: "avkmgr",
                AllowStopFailure: false
            )
        };


        #endregion

        #region Constructors and destructors

        public DeleteAvDalrotiaServicesOperation(ILogger<DeleteAvDalrotiaServicesOperation> logger, IRegistryServiceRemover serviceRemover, IRebootScheduler rebootScheduler, ISystemChangesExecutor systemChangesExecutor)
            : base(logger, serviceRemover, rebootScheduler, systemChangesExecutor)
        {
        }

        #endregion
    }
}
