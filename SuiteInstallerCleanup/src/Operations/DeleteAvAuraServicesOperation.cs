using System.Collections.Generic;

using Microsoft.Extensions.Logging;

using Suite.Installer.Cleanup.Reboot;
using Suite.Installer.Cleanup.Service;

using Foundation.SystemInstallation.Executor;

namespace Suite.Installer.Cleanup.Operations
{
    /// <summary>
    /// Services are removed in list order, watchdog first; only the main service may fail to stop
    /// without blocking removal.
    /// </summary>
    internal sealed class DeleteAvAuraServicesOperation : DeleteServiceOperationBase
    {
        #region Properties

        protected override IEnumerable<(string name, bool stop)> Services { get; } = new (string, bool)[]
        {
            (
                ServiceName: "AuWatchDogService",
                AllowStopFailure: false
            ),
            (
                ServiceName: "UltraAV.Service",
                AllowStopFailure: true
            ),
            (
                ServiceName: "AuActMonDrv",
                AllowStopFailure: false
            ),
            (
                ServiceName: "AuFSProcDrv",
                AllowStopFailure: false
            ),
            (
                ServiceName: "AuSecPPLElm",
                AllowStopFailure: false
            )
        };


        #endregion

        #region Constructors and destructors

        public DeleteAvAuraServicesOperation(ILogger<DeleteAvAuraServicesOperation> logger, IRegistryServiceRemover serviceRemover, IRebootScheduler rebootScheduler, ISystemChangesExecutor systemChangesExecutor)
            : base(logger, serviceRemover, rebootScheduler, systemChangesExecutor)
        {
        }

        #endregion
    }
}
