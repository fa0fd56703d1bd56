/*
 * Deletes network adapter entries under the LocalMachine device class key at the fixed path, while
 * a subclass decides which adapters qualify. Each adapter subkey is opened read-only and handed to
 * IsDesiredAdapter. When that returns true, the whole subkey tree is deleted through the
 * system-changes executor.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Foundation.Annotations;
using Foundation.SystemInstallation.Executor;
using Microsoft.Win32;

namespace Suite.Installer.Cleanup.Operations;

internal abstract class DeleteNetworkAdapterOperationBase : OperationBase
{
    private readonly ISystemChangesExecutor _systemChangesExecutor;

    protected DeleteNetworkAdapterOperationBase(ISystemChangesExecutor systemChangesExecutor)
    {
        Check.NotNull(systemChangesExecutor, nameof(systemChangesExecutor));
        
        _systemChangesExecutor = systemChangesExecutor;
    }

    protected override void ExecuteCore()
    {
        using (var baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Default))
        using (var adaptersKey = baseKey.OpenSubKey(@"SYSTEM\CurrentControlSet\Control\Class\{4d36e972-e325-11ce-bfc1-08002be10318}", true))
        {
            // A missing class key means there is nothing to delete.
            if (adaptersKey is null) return;

            // The pattern is unanchored, so any name containing four consecutive digits passes:
            // "0007" matches, while "Properties" is skipped.
            foreach (String keyName in adaptersKey.GetSubKeyNames().Where(p => Regex.IsMatch(p, @"\d\d\d\d")))
            {
                using (var key = adaptersKey.OpenSubKey(keyName))
                {
                    if (!IsDesiredAdapter(key)) continue;
            
                    _systemChangesExecutor.Execute(() =>
                    {
                        adaptersKey.DeleteSubKeyTree(keyName, false);
                    });
                }
            }
        }
    }

    protected abstract Boolean IsDesiredAdapter(RegistryKey key);
}
