/*
 * Removes the previous product before migration by running its own uninstaller and then rebooting
 * into this bundle. StartTornetorUninstaller drives the flow. SetTornetorUninstallerPath reads the
 * previous product's uninstall registry entry and fills the shared path, arguments and silent
 * flag. The uninstaller is then launched elevated and awaited, and CheckTornetorUninstall judges
 * the outcome from that flag and the exit code. On success, a current-user RunOnce value pointing
 * at this bundle is written before the reboot. A DWORD flag in the user's product key marks a
 * migration in progress, and it is deleted when elevation is declined or the flow throws.
 */
using Microsoft.Win32;
using Foundation.Installer.Common.Logging;
using Foundation.Installer.Common;
using Foundation.Sdk.Presentation;
using Foundation.Annotations;

namespace Foundation.Installer.Bootstrapper.Services
{
    /// <summary>
    /// Service that removes the previous product before migration.
    /// </summary>
    internal sealed class TornetorMigrationService : ITornetorMigrationService
    {
        private const string _valueName = "tornetor_migration";
        private const string _ext = ".exe";
        private const string _uninstallerLocation = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\DaldaTro";
        private readonly ILogger _logger;
        private readonly IBundleProperties _bundleProperties;
        private readonly IRegistryKeyCatalog _registryKeyCatalog;
        private readonly IRebootService _rebootService;
        private readonly IApplicationControls _applicationControls;
        private readonly IErrorControls _errorControls;
        /// <summary>
        /// Set only when the silent uninstall string was used; it changes how
        /// CheckTornetorUninstall reads the exit code.
        /// </summary>
        private bool _isSilent;
        /// <summary>
        /// Path and arguments stay empty until SetTornetorUninstallerPath finds a usable uninstall
        /// string.
        /// </summary>
        private string _tornetorUninstallPath;
        private string _tornetorUninstallArguments;

        /// <summary>
        /// Initializes a new instance of the <see cref="TornetorMigrationService"/> class.
        /// </summary>
        /// <param name="requests">Install sequence requests.</param>
        /// <param name="registryKeyCatalog">Registry key catalog.</param>
        /// <param name="rebootService">Reboot service.</param>
        /// <param name="bundleProperties">Bundle properties.</param>
        /// <param name="applicationControls">Application controls.</param>
        /// <param name="errorControls">Error controls.</param>
        /// <param name="logger">Logger.</param>
        public TornetorMigrationService(
            IInstallSequenceRequests requests,
            IRegistryKeyCatalog registryKeyCatalog,
            IRebootService rebootService,
            IBundleProperties bundleProperties,
            IApplicationControls applicationControls,
            IErrorControls errorControls,
            ILogger logger)
        {
            _logger = logger.NotNull(nameof(logger));
            _bundleProperties = bundleProperties.NotNull(nameof(bundleProperties));
            _rebootService = rebootService.NotNull(nameof(rebootService));
            _errorControls = errorControls.NotNull(nameof(errorControls));
            _registryKeyCatalog = registryKeyCatalog.NotNull(nameof(registryKeyCatalog));
            _applicationControls = applicationControls.NotNull(nameof(applicationControls));
            _tornetorUninstallPath = string.Empty;
            _tornetorUninstallArguments = string.Empty;
        }

        /// <summary>
        /// Check that Tornetor has been uninstalled.
        /// </summary>
        /// <param name="exitCode">The exit code returned by Tornetor uninstall.</param>
        /// <returns>true if it is safe to proceed.</returns>
        public bool CheckTornetorUninstall(int exitCode)
        {
            // Silent run: success means exit code 0, and a non-zero code fails. Interactive run,
            // including when no path was ever set: the exit code is ignored, and success means the
            // uninstall registry key no longer exists.
            if (_isSilent && exitCode == 0)
            {
                _logger.Log("Silent uninstaller and exit code 0.");
                return true;
            }

            if (!_isSilent && GetUninstallerRegistry() == null)
            {
                _logger.Log("Tornetor uninstaller registry key not found, assuming uninstall success.");
                return true;
            }

            return false;
        }

        /// <summary>
        /// Set uninstaller path for Tornetor.
        /// </summary>
        public bool SetTornetorUninstallerPath()
        {
            try
            {
                using (var tornetorUninstallerKey = GetUninstallerRegistry())
                {
                    if (tornetorUninstallerKey != null)
                    {
                        // The silent string is tried first. Contains is ordinal, so the string
                        // must hold a lowercase ".exe", while the IndexOf that follows ignores
                        // case.
                        if (tornetorUninstallerKey.GetValue("UninstallStringSilent") is string uninstallStringSilent && uninstallStringSilent.Contains(_ext))
                        {
                            var extIndex = uninstallStringSilent.IndexOf(_ext, System.StringComparison.OrdinalIgnoreCase);
                            _tornetorUninstallPath = uninstallStringSilent.Substring(0, extIndex + _ext.Length).Trim().Trim('"');
                            _tornetorUninstallArguments = uninstallStringSilent.Substring(extIndex + _ext.Length).TrimStart('"').Trim();
                            _isSilent = true;
                            _logger.Log("Tornetor silent uninstaller path retrieved: " + _tornetorUninstallPath);
                            _logger.Log("Tornetor silent uninstaller arguments retrieved: " + _tornetorUninstallArguments);
                            return true;
                        }

                        // Fallback to the interactive uninstall string, parsed the same way but
                        // leaving the silent flag unchanged.
                        if (tornetorUninstallerKey.GetValue("UninstallString") is string uninstallString && uninstallString.Contains(_ext))
                        {
                            var extIndex = uninstallString.IndexOf(_ext, System.StringComparison.OrdinalIgnoreCase);
                            // As in the silent branch, surrounding quotes are trimmed from
                            // this path.
                            _tornetorUninstallPath = uninstallString.Substring(0, extIndex + _ext.Length).Trim().Trim('"');
                            _tornetorUninstallArguments = uninstallString.Substring(extIndex + _ext.Length).TrimStart('"').Trim();
                            _logger.Log("Tornetor uninstaller path retrieved: " + _tornetorUninstallPath);
                            _logger.Log("Tornetor uninstaller arguments retrieved: " + _tornetorUninstallArguments);
                            return true;
                        }

                        _logger.Log("Tornetor uninstaller path not found.");
                        return false;
                    }

                    // With no uninstall key nothing is set and the caller sees false, as it does
                    // for any exception below.
                    return false;
                }
            }
            catch (System.Exception e)
            {
                _logger.Log("ERROR: " + e.Message);
                return false;
            }
        }

        /// <summary>
        /// Write installer registry value to HKCU RunOnce.
        /// </summary>
        public bool WriteUninstallerRunOnceValue()
        {
            try
            {
                // The value holds this bundle's original source in quotes, so a path with spaces
                // stays whole when RunOnce starts it at the next logon; PendingRebootService looks
                // for this same value name. If the RunOnce key fails to open, SetValue throws,
                // which lands in the catch and returns false.
                using var runOnceKey = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\RunOnce", true)!;
                runOnceKey.SetValue("TornetorUninstallReboot", $"\"{_bundleProperties.OriginalSource}\"", RegistryValueKind.String);
                return true;
            }
            catch (System.Exception ex)
            {
                _logger.Log("Exception while writing registry values for Tornetor uninstaller: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Gets uninstaller registry key or null.
        /// </summary>
        private Microsoft.Win32.RegistryKey? GetUninstallerRegistry()
        {
            // The 32-bit view is used only if the 64-bit base key comes back null. The returned
            // subkey is owned and disposed by the caller.
            using var view64 = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, RegistryView.Registry64);
            using var data = view64 ?? Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, RegistryView.Registry32);
            if (data is null)
            {
                _logger.Log($"Cannot open Registry");
                return null;
            }

            var softwareData = data.OpenSubKey(_uninstallerLocation, false);
            if (softwareData is null)
            {
                _logger.Log($"Key SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\DaldaTro is not present in Registry");
                return null;
            }

            return softwareData;
        }

        /// <summary>
        /// Starts Tornetor uninstaller.
        /// </summary>
        public void StartTornetorUninstaller()
        {
            try
            {
                // The result is not checked. An empty path is only logged, and Process.Start then
                // throws, which reaches the outer catch that deletes the migration flag.
                SetTornetorUninstallerPath();
                if (string.IsNullOrEmpty(_tornetorUninstallPath))
                {
                    _logger.Log($"Tornetor uninstaller path is empty.");
                }

                var workingDirectory = System.IO.Path.GetDirectoryName(_tornetorUninstallPath) ?? string.Empty;
                // UseShellExecute with the runas verb requests elevation, which raises the prompt
                // the user may decline.
                var startInfo = new System.Diagnostics.ProcessStartInfo()
                {
                    FileName = _tornetorUninstallPath,
                    WorkingDirectory = workingDirectory,
                    UseShellExecute = true,
                    Verb = "runas",
                    Arguments = _tornetorUninstallArguments
                };

                _logger.Log($"Starting Tornetor uninstaller process.");

                System.Diagnostics.Process? process = null;
                try
                {
                    process = System.Diagnostics.Process.Start(startInfo);
                }
                catch (System.ComponentModel.Win32Exception ex) when (ex.NativeErrorCode == 1223)
                {
                    // This catch treats native error 1223 as a declined elevation prompt. The
                    // migration flag is cleared and the application shuts down with exit code 0
                    // instead of reporting an error.
                    _logger.Log($"User cancelled UAC elevation prompt");
                    DeleteTornetorMigrationFlag();
                    _applicationControls.Shutdown(0);
                    return;
                }
                catch (System.OperationCanceledException)
                {
                    _logger.Log($"User cancelled UAC elevation prompt");
                    DeleteTornetorMigrationFlag();
                    _applicationControls.Shutdown(0);
                    return;
                }

                // With shell execute, Process.Start can return null when no new process is
                // started; that case is reported with exit code 0.
                if (process is null)
                {
                    _logger.Log("Starting Tornetor uninstaller returned null.");
                    DisplayUninstallerError(0);
                    return;
                }

                // Blocks the calling thread until the uninstaller exits, with no timeout.
                process.WaitForExit();
                _logger.Log($"Tornetor uninstaller process ExitCode: {process.ExitCode}");

                // On success, the RunOnce value is written before rebooting so that this bundle
                // runs again after the reboot; the result of that write is not checked.
                if (CheckTornetorUninstall(process.ExitCode))
                {
                    WriteUninstallerRunOnceValue();
                    _rebootService.Reboot(false);
                }
                else
                {
                    _logger.Log($"Tornetor uninstall failed with code {process.ExitCode}");
                    DisplayUninstallerError(process.ExitCode);
                }
            }
            catch (System.Exception e)
            {
                // Any other failure clears the migration flag and is only logged; no error is
                // shown.
                DeleteTornetorMigrationFlag();
                _logger.Log($"Exception while running Tornetor uninstaller: {e.Message}");
            }
        }

        /// <summary>
        /// Deletes Tornetor migration flag from registry.
        /// </summary>
        public void DeleteTornetorMigrationFlag()
        {
            _logger.Log($"Deleting Tornetor migration flag from registry.");
            using var key = _registryKeyCatalog.OpenUserSoftwareProductKey();
            // Passing false means a missing value is not an error, and a null key skips the
            // delete.
            key?.DeleteValue(_valueName, false);
        }

        /// <summary>
        /// Gets the error message from the failed tornetor migration and displays it as an error.
        /// </summary>
        private void DisplayUninstallerError(int exitCode)
        {
            // Fire-and-forget on a pool thread, so callers return before the report is made.
            _ = System.Threading.Tasks.Task.Run(() => _errorControls.ReportInstallerError(
                                 exitCode,
                                 "Previous version uninstallation failed.",
                                 null,
                                 GetType().Name), System.Threading.CancellationToken.None);
        }

        /// <summary>
        /// Write the Tornetor migration flag to the registry.
        /// </summary>
        /// <returns>True if successful, otherwise false.</returns>
        public bool WriteTornetorMigrationFlag()
        {
            try
            {
                _logger.Log($"Writing Tornetor migration flag to registry.");
                using var key = _registryKeyCatalog.OpenUserSoftwareProductKey();
                // Stored as DWORD 1 under the user's product key from the catalog.
                key?.SetValue(_valueName, 1, RegistryValueKind.DWord);
                return true;
            }
            catch (System.Exception e)
            {
                _logger.Log($"Exception while writing Tornetor migration flag: {e.Message}");
                return false;
            }
        }
    }
}
