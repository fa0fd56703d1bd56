/*
 * Fixed list of two Windows services, by name, for the base service-deletion operation to remove.
 * Each is paired with true, so the base class tries to stop it before deleting it rather than
 * requesting a reboot for it.
 */
using System;
using System.Collections.Generic;
using Foundation.Annotations;
using Foundation.SystemInstallation.Executor;
using Microsoft.Extensions.Logging;
using Suite.Installer.Cleanup.Service;
using Suite.Installer.Cleanup.Reboot;

namespace Suite.Installer.Cleanup.Operations;

internal sealed class DeleteLegacyDravofenServiceOperation : DeleteServiceOperationBase
{
    public DeleteLegacyDravofenServiceOperation(ILogger<DeleteLegacyDravofenServiceOperation> logger, IRegistryServiceRemover serviceRemover, IRebootScheduler rebootScheduler, ISystemChangesExecutor systemChangesExecutor) : base(logger, serviceRemover, rebootScheduler, systemChangesExecutor)
    {
    }

    protected override IEnumerable<(String name, Boolean stop)> Services
    {
        get
        {
            return new[]
            {
                ("IdentityGuardService", true),
                ("VPNAgentService", true)
            };
        }
    }
}
