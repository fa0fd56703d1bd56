/*
 * Removes the DaldaTroApp context-menu entry from HKEY_CLASSES_ROOT, first under the * key (all
 * files) and then under Directory. DeleteForExtension opens each class's shell key for writing and
 * hands the deletion to the injected system changes executor.
 */
using System;
using System.Globalization;
using System.Linq;
using Foundation.Annotations;
using Foundation.SystemInstallation.Executor;
using Microsoft.Win32;
using NLog;

namespace Suite.Installer.Cleanup.Operations
{
    internal sealed class DeleteShellIntegrationOperation : OperationBase
    {
        private static readonly ILogger Logger = NLog.LogManager.GetCurrentClassLogger();
        private readonly ISystemChangesExecutor _systemChangesExecutor;

        public DeleteShellIntegrationOperation(ISystemChangesExecutor systemChangesExecutor)
        {
            Check.NotNull(systemChangesExecutor, nameof(systemChangesExecutor));

            _systemChangesExecutor = systemChangesExecutor;
        }

        protected override void ExecuteCore()
        {
            DeleteForExtension("*");
            DeleteForExtension("Directory");
        }

        /// <summary>
        /// Looks for HKCR\&lt;extension&gt;\shell\DaldaTroApp; for "*" that is HKCR\*\shell. A
        /// missing shell key opens as null and the extension is skipped. The subkey list is checked
        /// first, so a log entry is written only when there is something to delete.
        /// </summary>
        private void DeleteForExtension(string extension)
        {
            using (RegistryKey classesRootKey = RegistryKey.OpenBaseKey(RegistryHive.ClassesRoot, RegistryView.Default))
            using (var allFilesKey = classesRootKey.OpenSubKey(extension + @"\shell", true))
            {
                if (allFilesKey != null)
                {
                    const string subKeyName = "DaldaTroApp";

                    if (allFilesKey.GetSubKeyNames().Contains(subKeyName))
                    {
                        Logger.Info(CultureInfo.InvariantCulture, "Deleting shell integration for '{0}'", extension);
                        // The false argument stops DeleteSubKeyTree from throwing if the subkey is
                        // already gone by the time the action runs.
                        _systemChangesExecutor.Execute(() => allFilesKey.DeleteSubKeyTree(subKeyName, false));
                    }
                }
            }
        }
    }
}
