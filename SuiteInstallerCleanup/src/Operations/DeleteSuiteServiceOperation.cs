/*
 * Selects every service whose name passes IsVersionedService and hands the matches back to
 * DeleteRunningServiceBase with the stop flag set. The logger, remover, reboot scheduler and
 * executor go to that base unchanged.
 */
using System.Collections.Generic;
using System.Linq;
using System.ServiceProcess;
using Microsoft.Extensions.Logging;
using Suite.Installer.Cleanup.Reboot;
using Suite.Installer.Cleanup.Service;
using Foundation.SystemInstallation.Executor;

namespace Suite.Installer.Cleanup.Operations
{
    internal sealed class DeleteSuiteServiceOperation : DeleteRunningServiceBase
    {
        public DeleteSuiteServiceOperation(
             ILogger<DeleteSuiteServiceOperation> logger,
            IRegistryServiceRemover serviceRemover,
            IRebootScheduler rebootScheduler,
            ISystemChangesExecutor systemChangesExecutor)
            : base(logger, serviceRemover, rebootScheduler, systemChangesExecutor)
        {
        }

        /// <summary>
        /// Each match becomes a tuple of its controller and true, so every selected service is
        /// flagged to be stopped. Names that fail IsVersionedService are dropped from the result.
        /// </summary>
        protected override IEnumerable<(ServiceController controller, bool stop)> FilterRunningServices(
            IEnumerable<ServiceController> allServices)
        {
            return allServices.Where(p => p.ServiceName.IsVersionedService()).Select(p => (p, true));
        }
    }
}
