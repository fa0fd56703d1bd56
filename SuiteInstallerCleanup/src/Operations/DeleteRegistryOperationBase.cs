/*
 * Deletes whole registry key trees listed by a subclass, where each entry names a hive, a view and
 * a subkey path. Each tree is removed through the system-changes executor from a base key opened
 * for that entry's hive and view.
 */
using System;
using System.Collections.Generic;
using Foundation.Annotations;
using Foundation.SystemInstallation.Executor;
using Microsoft.Win32;
using NLog;

namespace Suite.Installer.Cleanup.Operations;

internal abstract class DeleteRegistryOperationBase : OperationBase
{
    /// <summary>
    /// As a record, its ToString lists hive, view and key, and the Removing log line shows exactly
    /// that.
    /// </summary>
    protected record RegistryEntry(RegistryHive Hive, RegistryView View, String Key);
    
    private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();
    
    private readonly ISystemChangesExecutor _systemChangesExecutor;
    
    protected abstract IEnumerable<RegistryEntry> Entries { get; }
    
    protected DeleteRegistryOperationBase(ISystemChangesExecutor systemChangesExecutor)
    {
        Check.NotNull(systemChangesExecutor, nameof(systemChangesExecutor));
        
        _systemChangesExecutor = systemChangesExecutor;
    }

    protected override void ExecuteCore()
    {
        foreach (RegistryEntry entry in Entries)
        {
            Logger.Info("Removing {0}", entry);
            using (var baseKey = RegistryKey.OpenBaseKey(entry.Hive, entry.View))
            {
                _systemChangesExecutor.Execute(() =>
                {
                    baseKey.DeleteSubKeyTree(entry.Key, false);
                });
            }
        }
    }
}
