using System;
using System.Collections.Generic;
using Foundation.SystemInstallation.Executor;
using Microsoft.Win32;

namespace Suite.Installer.Cleanup.Operations
{
    /// <summary>
    /// Removes HKLM\SOFTWARE\DaldaTroApp. On a 64-bit OS the 32-bit registry view is added as well,
    /// so keys written by a 32-bit installer are also caught.
    /// </summary>
    internal class DeleteSuiteRegistryEntriesOperation : DeleteRegistryOperationBase
    {
        public DeleteSuiteRegistryEntriesOperation(ISystemChangesExecutor systemChangesExecutor)
            : base(systemChangesExecutor)
        {
            var list = new List<RegistryEntry>();
            // The list is built once in the constructor, so Entries stays the same for the whole
            // life of the instance.
            AddToList(list, RegistryView.Default);
            if (Environment.Is64BitOperatingSystem)
            {
                AddToList(list, RegistryView.Registry32);
            }

            Entries = list;
        }

        protected override IEnumerable<RegistryEntry> Entries { get; }

        private static void AddToList(List<RegistryEntry> list, RegistryView view)
        {
            list.Add(new RegistryEntry(RegistryHive.LocalMachine, view, @"SOFTWARE\DaldaTroApp"));
        }
    }
}
