using System.Collections.Generic;

using Microsoft.Extensions.Logging;

using Suite.Installer.Cleanup.Reboot;
using Suite.Installer.Cleanup.Service;

using Foundation.SystemInstallation.Executor;

namespace Suite.Installer.Cleanup.Operations
{
    /// <summary>
    /// Removes the listed TAP driver service; its stop is allowed to fail so the removal can still
    /// go on.
    /// </summary>
    internal sealed class DeleteAnchorFreeTAPDriver : DeleteServiceOperationBase
    {
        #region Properties

        protected override IEnumerable<(string name, bool stop)> Services { get; } = new (string, bool)[]
        {
            (
                ServiceName: "aftap0901",
                AllowStopFailure: true
            )
        };


        #endregion

        #region Constructors and destructors

        public DeleteAnchorFreeTAPDriver(ILogger<DeleteAnchorFreeTAPDriver> logger, IRegistryServiceRemover serviceRemover, IRebootScheduler rebootScheduler, ISystemChangesExecutor systemChangesExecutor)
            : base(logger, serviceRemover, rebootScheduler, systemChangesExecutor)
        {
        }

        #endregion
    }
}
