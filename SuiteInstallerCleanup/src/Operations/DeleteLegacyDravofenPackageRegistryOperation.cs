/*
 * Binds the InnoSetup uninstall-entry cleanup to the legacy Dravofen project code, so the base
 * class deletes every Uninstall registry key the detector finds for that GUID.
 */
using System;
using Foundation.SystemInstallation.Executor;
using Suite.Installer.Cleanup.InnoSetup;

namespace Suite.Installer.Cleanup.Operations;

internal sealed class DeleteLegacyDravofenPackageRegistryOperation : DeleteInnoSetupPackageRegistryOperationBase
{
    public DeleteLegacyDravofenPackageRegistryOperation(IInnoSetupPackageDetector packageDetector, ISystemChangesExecutor systemChangesExecutor) : base(packageDetector, systemChangesExecutor)
    {
    }

    protected override Guid ProjectId
    {
        get { return Identity.Defs.LegacyDravofenCode; }
    }
}
