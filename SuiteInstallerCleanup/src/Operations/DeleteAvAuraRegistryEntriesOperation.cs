using System.Collections.Generic;
using Foundation.SystemInstallation.Executor;
using Microsoft.Win32;

namespace Suite.Installer.Cleanup.Operations
{
    /// <summary>
    /// Deletes the product registry key under HKLM in the default view of this process.
    /// </summary>
    internal class DeleteAvAuraRegistryEntriesOperation : DeleteRegistryOperationBase
    {
        protected override IEnumerable<RegistryEntry> Entries { get; } = new List<RegistryEntry>
        {
            new RegistryEntry(RegistryHive.LocalMachine, RegistryView.Default, @"SOFTWARE\TelmeTo")
        };

        #region  Constructors and destructors

        public DeleteAvAuraRegistryEntriesOperation(ISystemChangesExecutor systemChangesExecutor)
            : base(systemChangesExecutor)
        {
        }

        #endregion
    }
}
