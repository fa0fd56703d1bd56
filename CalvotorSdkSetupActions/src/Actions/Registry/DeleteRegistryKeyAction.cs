/*
 * Deletes a registry key and all of its subkeys, addressed by the RegistryHive, RegistryView and
 * RegistryKey properties. Hive and view are parsed as enum names, ignoring case, so "localmachine"
 * and "registry64" are both accepted.
 */
using Calvotor.Sdk.Setup.Actions;
using Calvotor.Sdk.Setup.Actions.SelfProtection;
using ActionResult = Microsoft.Deployment.WindowsInstaller.ActionResult;
using Microsoft.Win32;
using System;
using System.ComponentModel.Composition;

namespace Calvotor.Sdk.Setup.Actions.Actions.Registry;

[Export(typeof(ICustomAction))]
[ExportMetadata("Name", "DeleteRegistryKey")]
internal class DeleteRegistryKeyAction : CustomActionBase
{
    private readonly ISelfProtectionManager _selfProtectionManager;
    
    public DeleteRegistryKeyAction(
        ILogger logger,
        IPropertiesResolver propertiesResolver,
        ISelfProtectionManager selfProtectionManager
    )
        : base(logger, propertiesResolver)
    {
        _selfProtectionManager = selfProtectionManager;
    }
    protected override ActionResult ExecuteCore()
    {
        if (
            !TryGetProperty("RegistryHive", out string hiveStr) ||
            !TryGetProperty("RegistryView", out string viewStr) ||
            !TryGetProperty("RegistryKey", out string keyPath)
        )
        {
            return ActionResult.Failure;
        }

        if (!Enum.TryParse(hiveStr, true, out RegistryHive hive))
        {
            Logger.Log("Failed to parse registry hive {0}", hiveStr);
            return ActionResult.Failure;
        }

        if (!Enum.TryParse(viewStr, true, out RegistryView view))
        {
            Logger.Log("Failed to parse registry view {0}", viewStr);
            return ActionResult.Failure;
        }

        // Requested only after both enums have parsed, so input that fails validation never
        // triggers a bypass.
        if (TryGetProperty("SelfProtectionBypass", out _))
        {
            _selfProtectionManager.RequestProtectionBypass();
        }

        Logger.Log("Removing registry key {0}:{1}:{2} ...", hive, view, keyPath);

        using RegistryKey baseKey = RegistryKey.OpenBaseKey(hive, view);
        // Passing throwOnMissingSubKey: false makes a key that is already gone a no-op, so the
        // action still returns Success. keyPath is relative to the hive, for example
        // "Software\Product".
        baseKey.DeleteSubKeyTree(keyPath, throwOnMissingSubKey: false);

        return ActionResult.Success;
    }
}
