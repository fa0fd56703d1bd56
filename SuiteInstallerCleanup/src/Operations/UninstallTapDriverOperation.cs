/*
 * Runs the TAP driver's own uninstaller, found through its entry named DaldaTroApp TAP-Windows
 * under HKLM's Uninstall key. The registry lookup is an action over a RegistryView, handed to
 * SystemInstallationUtils.ExecuteAllViewsRegistryOperation, which chooses the views. The command
 * itself runs through IProcessRunner.
 */
using System;
using System.Linq;
using Foundation.Annotations;
using NLog;
using Foundation.SystemInstallation.Process;
using Foundation.SystemInstallation;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using Microsoft.Win32;

namespace Suite.Installer.Cleanup.Operations
{
    /// <summary>
    /// This special operation uninstalls TAP driver from the system.
    /// </summary>
    internal sealed class UninstallTapDriverOperation : OperationBase
    {
        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();
        private const string TapDriverCanonicalName = "DaldaTroApp TAP-Windows";
        private readonly IProcessRunner _processRunner;

        public UninstallTapDriverOperation(IProcessRunner processRunner)
        {
            Check.NotNull(processRunner, nameof(processRunner));

            _processRunner = processRunner;
        }

        protected override void ExecuteCore()
        {
            const string uninstallPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";
            
            // Keys are opened read-only, since only the UninstallString value is read. A return
            // inside this lambda ends the action only for the current view.
            Action<RegistryView> operation = view =>
            {
                using (var baseRegistry = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, view))
                using (var uninstallRoot = baseRegistry.OpenSubKey(uninstallPath))
                {
                    const string uninstallKeyName = TapDriverCanonicalName;
                    if (uninstallRoot.GetSubKeyNames().Contains(uninstallKeyName))
                    {
                        Logger.Info("Found Tap driver uninstall info");
                        using (var entryRoot = uninstallRoot.OpenSubKey(uninstallKeyName))
                        {
                            const string valueName = "UninstallString";

                            var oValue = entryRoot.GetValue(valueName);
                            if (oValue == null)
                            {
                                Logger.Error(CultureInfo.InvariantCulture, "{0} value not found", valueName);
                                return;
                            }

                            var str = oValue.ToString();
                            if (str.Length > 0 && str[0] != '"')
                            {
                                str = "\"" + str + "\"";
                            }

                            // The command line gets " /S" appended. The run is given up to ten
                            // minutes, and DoNotCheckReturnCode means its exit code is not
                            // checked.
                            _processRunner.RunProcess(
                                str + " /S",
                                TimeSpan.FromMinutes(10),
                                ProcessRunOptions.DoNotCheckReturnCode);
                        }
                    }
                }
            };

            SystemInstallationUtils.ExecuteAllViewsRegistryOperation(operation);
        }
    }
}
