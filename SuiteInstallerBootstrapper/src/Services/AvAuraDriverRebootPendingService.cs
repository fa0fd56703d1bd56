/*
 * Watches package completion during apply. When the package with ID SuiteAvDriversX64Id finishes,
 * it looks for a marker file in the temp bundle folder and sets an engine variable to "1" if the
 * file is there. Initialize attaches the handler and Dispose detaches it, so Initialize must run
 * before packages execute. The folder comes from the TempBundleFolder variable, which
 * BundeLocationCatalogDetectorService writes at ApplyBegin.
 */
using System.IO;
using System.IO.Abstractions;
using Foundation.Annotations;
using Foundation.Composition;
using Foundation.Installer.Bootstrapper;
using Foundation.Installer.Common;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using Suite.WixInstaller.Common;

namespace Suite.Installer.Bootstrapper.Services
{
    internal class AvAuraDriverRebootPendingService : IContainerScopeService
    {
        /// <summary>
        /// File name looked for inside the temp bundle folder; only its existence matters, not its
        /// contents.
        /// </summary>
        private const string RealTimeProtectionDriverApplyAfterReboot = "RealTimeProtectionDriverApplyAfterReboot";

        private readonly BootstrapperApplication _bootstrapper;
        private readonly IFileSystem _fileSystem;

        public AvAuraDriverRebootPendingService([NotNull] BootstrapperApplication bootstrapper, [NotNull] IFileSystem fileSystem)
        {
            Check.NotNull(bootstrapper, nameof(bootstrapper));
            Check.NotNull(fileSystem, nameof(fileSystem));

            _bootstrapper = bootstrapper;
            _fileSystem = fileSystem;
        }

        public void Initialize()
        {
            _bootstrapper.ExecutePackageComplete += HandleExecutePackageComplete;
        }

        public void Dispose()
        {
            _bootstrapper.ExecutePackageComplete -= HandleExecutePackageComplete;
        }

        private void HandleExecutePackageComplete(
            [NotNull] object sender,
            [NotNull] ExecutePackageCompleteEventArgs e)
        {
            // Every other package returns at once, and if the folder variable is missing nothing
            // is checked.
            if (e.PackageId == "SuiteAvDriversX64Id" &&
                _bootstrapper.TryGetStringVariable(BootstrapperWellKnownVariables.TempBundleFolder.BootstrapperName, out string tempbundlefolder))
            {
                string driverApplyAfterReboot = _fileSystem.Path.Combine(tempbundlefolder, RealTimeProtectionDriverApplyAfterReboot);
                if (_fileSystem.File.Exists(driverApplyAfterReboot))
                {
                    // Nothing here clears the variable, so when the file is absent it keeps
                    // whatever value it already had.
                    _bootstrapper.Engine.StringVariables[SuiteBootstrapperWellKnownVariables.AvRealTimeProtectionDriverApplyAfterReboot.BootstrapperName] = "1";
                }
            }
        }
    }
}
