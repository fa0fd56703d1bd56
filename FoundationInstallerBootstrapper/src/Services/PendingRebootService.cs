/*
 * Answers whether a reboot is pending by reading RunOnce registry entries and, for the previous
 * product, its install traces. IsRebootPending looks in the machine-wide RunOnce key for this
 * product's own action name. IsTornetorRebootPending looks in the current user's RunOnce key for
 * the value that TornetorMigrationService writes before rebooting, then falls back to registry and
 * file checks. A RunOnce key that can't be opened counts as holding no matching entry.
 */
using System;
using System.IO;
using System.Linq;
using System.Security;

using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using Foundation.Annotations;
using Foundation.Installer.Common;
using Foundation.Installer.Common.Logging;
using Microsoft.Win32;

namespace Foundation.Installer.Bootstrapper.Services
{
    /// <summary>
    /// Pending reboot service.
    /// </summary>
    internal sealed class PendingRebootService : IPendingRebootProvider
    {
        private const string RunOnceKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\RunOnce";
        private const string _tornetorInstallLocation = "C:\\Program Files\\DaldaTro";
        private const string _tornetorInstallRegistryLocation = "SOFTWARE\\DaldaTro";
        private readonly IApplyResult _applyResult;
        private readonly IProductInstance _productInstance;
        private readonly ILogger _logger;
        private readonly string _actionName;
        private readonly string _tornetorActionName;
        private readonly IBundleProperties _bundleProperties;

        /// <summary>
        /// Initializes a new instance of the <see cref="PendingRebootService"/> class.
        /// </summary>
        public PendingRebootService(
            IApplyResult applyResult,
            IProductInstance productInstance,
            IBundleProperties bundleProperties,
            ILogger logger)
        {
            _applyResult = applyResult.NotNull("applyResult");
            _productInstance = productInstance.NotNull("productInstance");
            _bundleProperties = bundleProperties.NotNull("bundleProperties");
            _logger = logger.NotNull("logger");
            // Built once from the canonical name; a value named, for example, "RebootPending X"
            // matches when the canonical name is X.
            _actionName = $"RebootPending {_productInstance.CanonicalName}";
            _tornetorActionName = "TornetorUninstallReboot";
        }

        /// <summary>
        /// True if reboot is pending in the RunOnce key.
        /// </summary>
        public bool IsRebootPending
        {
            get
            {
                using var key = OpenRunOnceKey(write: false);
                // Leading '*' and '!' are stripped because RunOnce value names may carry these
                // prefixes, so a marked entry still matches the bare action name. A null key
                // leaves pendingActions null, and the comparison with null then yields false.
                var pendingActions = key?.GetValueNames().Select(p => p.TrimStart('*', '!'));
                var isRebootPending = pendingActions?.FirstOrDefault(p => p == _actionName) != null;
                return isRebootPending;
            }
        }

        /// <summary>
        /// True if Tornetor reboot is pending in the RunOnce key.
        /// </summary>
        public bool IsTornetorRebootPending
        {
            get
            {
                bool isTornetorRebootPending = false;
                try
                {
                    // Checks the current user's RunOnce, the hive where the migration service
                    // writes the TornetorUninstallReboot value.
                    using (var key = OpenCurrentUserRunOnceKey(write: false))
                    {
                        var pendingActions = key?.GetValueNames().Select(p => p.TrimStart('*', '!'));
                        isTornetorRebootPending = pendingActions?.FirstOrDefault(p => p == _tornetorActionName) != null;

                        // When the RunOnce value is absent and the product's machine software key
                        // exists in neither registry view, the presence of either of two
                        // uninstaller executables in the fixed install folder is taken as a
                        // pending reboot.
                        if (!isTornetorRebootPending && !CheckIfTornetorPresentInRegistry(_tornetorInstallRegistryLocation))
                        {
                            isTornetorRebootPending = (File.Exists(Path.Combine(_tornetorInstallLocation, "AuUninstaller.exe")) ||
                                File.Exists(Path.Combine(_tornetorInstallLocation, "AuSrvOpt.exe")));
                        }
                    }
                }
                catch (Exception e)
                {
                    // Any failure in these checks is logged and reported as no pending reboot.
                    _logger.Log(e.Message);
                    return false;
                }

                return isTornetorRebootPending;
            }
        }

        private static bool CheckIfTornetorPresentInRegistry(string subKeyPath)
        {
            // Both views are probed, so the key is found whether it sits in the 64-bit or the
            // 32-bit registry view.
            var registryviews = new RegistryView[] { RegistryView.Registry64, RegistryView.Registry32 };

            foreach (var registryView in registryviews)
            {
                using var registryKey = RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, registryView);
                if (registryKey.OpenSubKey(subKeyPath, writable: false) != null)
                {
                    return true;
                }

                registryKey.Dispose();
            }

            return false;
        }

        private RegistryKey? OpenRunOnceKey(bool write)
        {
            try
            {
                // Only SecurityException and IOException are turned into a logged null result. The
                // returned subkey has its own handle, so disposing the base key here does not
                // close it.
                using var baseKey = RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, RegistryView.Default);
                return baseKey.OpenSubKey(RunOnceKey, write);
            }
            catch (Exception ex) when (ex is SecurityException or IOException)
            {
                _logger.Log($"Failed to open {RunOnceKey} entries with {(write ? "write" : "read")} access: {ex.Message}");
                return null;
            }
        }

        private RegistryKey? OpenCurrentUserRunOnceKey(bool write)
        {
            try
            {
                // Mirrors OpenRunOnceKey but opens the current user's hive.
                using var baseKey = RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.CurrentUser, RegistryView.Default);
                return baseKey.OpenSubKey(RunOnceKey, write);
            }
            catch (Exception ex) when (ex is SecurityException or IOException)
            {
                _logger.Log($"Failed to open {RunOnceKey} entries with {(write ? "write" : "read")} access: {ex.Message}");
                return null;
            }
        }
    }
}
