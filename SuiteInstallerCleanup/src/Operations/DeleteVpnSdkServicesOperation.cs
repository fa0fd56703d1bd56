/*
 * Names two services, Aura.Vpn.Service and aura_netfilter2, for DeleteServiceOperationBase to
 * remove, with the stop flag true for both. The constructor just forwards its services to that
 * base.
 */
using System.Collections.Generic;
using Microsoft.Extensions.Logging;
using Suite.Installer.Cleanup.Reboot;
using Suite.Installer.Cleanup.Service;
using Foundation.SystemInstallation.Executor;

namespace Suite.Installer.Cleanup.Operations
{
    internal class DeleteVpnSdkServicesOperation : DeleteServiceOperationBase
    {
        /// <summary>
        /// Adding another service means adding one (name, stop) tuple here; no other member of this
        /// class refers to service names.
        /// </summary>
        protected override IEnumerable<(string name, bool stop)> Services { get; } =
            new[]
            {
                ("Aura.Vpn.Service", true),
                ("aura_netfilter2", true)
            };

        public DeleteVpnSdkServicesOperation(
            ILogger<DeleteVpnSdkServicesOperation> logger,
            IRegistryServiceRemover serviceRemover,
            IRebootScheduler rebootScheduler,
            ISystemChangesExecutor systemChangesExecutor)
             : base(logger, serviceRemover, rebootScheduler, systemChangesExecutor)
        {
        }
    }
}
