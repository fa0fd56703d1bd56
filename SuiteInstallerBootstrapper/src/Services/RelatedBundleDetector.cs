/*
 * Reacts to each related bundle the engine detects by reporting an installer error where the run
 * must not go on. On install, an existing related bundle with no operation, or an update to the
 * same three-part version, is reported as another version already installed; a downgrade is always
 * reported. Events that pass these rules then check for a pending reboot, found by scanning
 * RunOnce-style registry values in both registry views for the product's canonical name. That
 * reboot is reported unless an uninstall is running as part of an upgrade.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Security;
using System.Security.AccessControl;
using System.Security.Principal;
using Foundation.Annotations;
using Foundation.Composition;
using Foundation.Installer.Common;
using Foundation.Installer.Common.Logging;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using Microsoft.Win32;
using Suite.Installer.Bootstrapper.Properties.Aura;
using Foundation.Installer.Bootstrapper;

namespace Suite.Installer.Bootstrapper.Services
{
    internal sealed class RelatedBundleDetector : IContainerScopeService
    {
        /// <summary>
        /// Both views are scanned, 64-bit first, since the same key path can resolve to different
        /// data in each.
        /// </summary>
        private static readonly RegistryView[] RegistryViews = {RegistryView.Registry64, RegistryView.Registry32};

        private static readonly string[] RegistryKeys =
        {
            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\RunOnceEntries",
            @"SOFTWARE\Microsoft\Windows\CurrentVersion\RunOnce"
        };

        private readonly BootstrapperApplication _bootstrapper;
        private readonly IErrorControls _errorControls;
        private readonly ILogger _logger;
        private readonly IProductInstance _productInstance;
        private readonly IDetectResult _detectResult;

        public RelatedBundleDetector(
            BootstrapperApplication bootstrapper,
            IErrorControls errorControls,
            ILogger logger,
            IProductInstance productInstance,
            IDetectResult detectResult)
        {
            Check.NotNull(bootstrapper, nameof(bootstrapper));
            Check.NotNull(errorControls, nameof(errorControls));
            Check.NotNull(logger, nameof(logger));
            Check.NotNull(productInstance, nameof(productInstance));
            Check.NotNull(detectResult, nameof(detectResult));

            _bootstrapper = bootstrapper;
            _errorControls = errorControls;
            _logger = logger;
            _productInstance = productInstance;
            _detectResult = detectResult;
        }

        public void Initialize()
        {
            // Subscribed in Initialize and removed in Dispose, so detection only acts while the
            // container scope is alive.
            _bootstrapper.DetectRelatedBundle += Bootstrapper_DetectRelatedBundle;
        }

        public void Dispose()
        {
            _bootstrapper.DetectRelatedBundle -= Bootstrapper_DetectRelatedBundle;
        }

        private void Bootstrapper_DetectRelatedBundle(object sender, DetectRelatedBundleEventArgs e)
        {
            switch (e.Operation)
            {
                case RelatedOperation.None:
                    // Outside install, a related bundle with no operation isn't an error and goes
                    // on to the reboot check.
                    if (_bootstrapper.Command.Action != LaunchAction.Install)
                    {
                        break;
                    }

                    _errorControls.ReportInstallerError(1638,
                        Resources.AnotherVersionInstalled_Message);
                    return;
                case RelatedOperation.MinorUpdate:
                case RelatedOperation.MajorUpgrade:
                    if (_bootstrapper.Command.Action != LaunchAction.Install ||
                        e.Version.ToString(3) != _productInstance.Version.ToString(3))
                    {
                        break;
                    }

                    _errorControls.ReportInstallerError(1638,
                        Resources.AnotherVersionInstalled_Message);
                    return;
                // A downgrade is reported whatever the launch action, and the early return skips
                // the reboot check.
                case RelatedOperation.Downgrade:
                    _errorControls.ReportInstallerError(
                        -1,
                        Resources.PreventDowngradeDialog_Message, 
                        Resources.PreventDowngradeDialog_Group);
                    return;
            }

            // Runs once for each related bundle event that gets past the switch, so several
            // related bundles can repeat the registry scan.
            if (!_detectResult.IsUninstallingDuringUpgrade && IsRebootPending())
            {
                _errorControls.ReportInstallerError(-2147024546,
                    new Win32Exception(-2147024546).Message,
                    null,
                    nameof(RelatedBundleDetector));
            }
        }

        // https://support.microsoft.com/en-us/kb/832475
        // Pay attention to these rules:
        // MSI will not cancel the process unless and until it actually makes changes to the product.
        // MSI will check for reboot pending and not launch the install process
        // due to the reboot pending, but MSI will not block other processes from running.
        private bool IsRebootPending()
        {
            try
            {
                foreach (var registryView in RegistryViews)
                {
                    using (var registryRootKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, registryView))
                    {
                        foreach (var key in RegistryKeys)
                        {
                            using (var regKey =
                                registryRootKey.OpenSubKey(key, RegistryRights.ReadKey))
                            {
                                // A key missing in one view is skipped rather than treated as an
                                // error.
                                if (regKey == null)
                                    continue;

                                // search in current values
                                foreach (var valueName in regKey.GetValueNames())
                                {
                                    // The as cast skips values that aren't strings, such as
                                    // numbers or binary data.
                                    var value = regKey.GetValue(valueName) as string;
                                    // A case-insensitive substring match: any value that contains
                                    // the canonical name anywhere, such as inside a command line,
                                    // counts as a pending reboot.
                                    if (value != null && value.IndexOf(
                                            _productInstance.CanonicalName,
                                            StringComparison.OrdinalIgnoreCase) >= 0)
                                    {
                                        _logger.Log("{0}: Pending reboot is detected: '{1}', updates are blocked.",
                                            nameof(IsRebootPending), value);
                                        return true;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception exception) when (exception is SecurityException ||
                                              exception is IOException)
            {
                // Only security and I/O errors are absorbed here and end as no pending reboot;
                // other exceptions leave the handler.
                _logger.Log("Failed to read RunOnce entries: " + exception.Message);
            }

            return false;
        }
    }
}
