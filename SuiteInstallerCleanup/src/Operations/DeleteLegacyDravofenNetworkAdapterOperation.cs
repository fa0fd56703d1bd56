/*
 * Network adapter cleanup that picks, for deletion by the base class scan, only the adapter
 * registry entries whose ProductName value equals one fixed string.
 */
using System;
using Foundation.SystemInstallation;
using Foundation.SystemInstallation.Executor;
using Microsoft.Win32;

namespace Suite.Installer.Cleanup.Operations;

internal sealed class DeleteLegacyDravofenNetworkAdapterOperation : DeleteNetworkAdapterOperationBase
{
    public DeleteLegacyDravofenNetworkAdapterOperation(ISystemChangesExecutor systemChangesExecutor) : base(systemChangesExecutor)
    {
    }

    protected override Boolean IsDesiredAdapter(RegistryKey key)
    {
        return key.GetValue("ProductName") is "AnchorFree TAP-Windows Adapter V9";
    }
}
