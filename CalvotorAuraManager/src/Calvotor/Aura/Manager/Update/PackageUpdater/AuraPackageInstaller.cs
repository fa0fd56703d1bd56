/*
 * Installs the core engine package from an MSI found in the downloads folder. ShouldInstall allows
 * installation only when the engine is not installed, or its state is unknown, and the package's
 * major version matches the engine contract version. InstallInternal expects exactly one .msi
 * file. It waits for the Windows Installer service to be free, then runs msiexec silently through
 * InstallMSI. Any failure sets the shared error flag, reports the exception, starts an error
 * report in the background, and rethrows. InstallMSI does not throw: every failure comes back as
 * false, and InstallInternal turns that into an exception.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.IO.Abstractions;
using System.Threading;
using System.Threading.Tasks;
using Calvotor.Aura.Manager.Engine;
using Calvotor.Aura.Manager.State;
using Calvotor.Common.Config;
using Calvotor.PackageManager;
using Foundation.Annotations;
using Foundation.Common.Diagnostics;
using Foundation.Common.Process;
using Foundation.Diagnostics.Launcher;
using Foundation.Networking;
using Foundation.SystemInstallation.Msi;
using Suite.Identity;
using IProcess = Foundation.Common.Process.IProcess;

namespace Calvotor.Aura.Manager.Update.PackageUpdater
{
    [Export(typeof(IPackageInstaller))]
    internal class AuraPackageInstaller : PackageInstaller
    {
        /// <summary>
        /// The same 30-minute limit applies twice: once to waiting for the installer service and
        /// once to waiting for msiexec to exit.
        /// </summary>
        private static readonly TimeSpan EngineInstallationTimeout = TimeSpan.FromMinutes(30.0);
        private readonly IEngineInstallationProvider _engineInstallationProvider;
        private readonly IProcessManager _processManager;
        private readonly IEngineContractProvider _engineContractProvider;
        private readonly IMsiServiceStateProvider _msiServiceStateProvider;
        private readonly IAuraPackageInstallationErrorManager _auraPackageInstallationErrorManager;
        private readonly IDiagnosticsLauncher _diagnosticsLauncher;

        public AuraPackageInstaller(IFileSystem fileSystem, INetworkConnectivityProvider networkConnectivityProvider,
            ILocationsProvider locationsProvider, IEngineInstallationProvider engineInstallationProvider, IProcessManager processManager,
            IEngineContractProvider engineContractProvider, IMsiServiceStateProvider msiServiceStateProvider,
            IAuraPackageInstallationErrorManager auraPackageInstallationErrorManager, IDiagnosticsLauncher diagnosticsLauncher)
            : base(Calvotor.Aura.Agent.PackageInfo.CorePackageName, Check.NotNull(locationsProvider, nameof(locationsProvider)).DownloadsFolder,
                fileSystem, networkConnectivityProvider)
        {
            _engineInstallationProvider = Check.NotNull(engineInstallationProvider, nameof(engineInstallationProvider));
            _processManager = Check.NotNull(processManager, nameof(processManager));
            _engineContractProvider = Check.NotNull(engineContractProvider, nameof(engineContractProvider));
            _msiServiceStateProvider = Check.NotNull(msiServiceStateProvider, nameof(msiServiceStateProvider));
            _auraPackageInstallationErrorManager = Check.NotNull(auraPackageInstallationErrorManager, nameof(auraPackageInstallationErrorManager));
            _diagnosticsLauncher = Check.NotNull(diagnosticsLauncher, nameof(diagnosticsLauncher));
        }

        /// <summary>
        /// Example: state NotInstalled, package version 3.2.1 and contract version 3 gives true;
        /// package version 4.0 gives false. A null package version makes the null-conditional
        /// comparison false, so such a package is never installed.
        /// </summary>
        public override bool ShouldInstall(Package package, Version installedVersion)
        {
            Logger.Trace(CultureInfo.InvariantCulture, () => (object) $@"Is Package {package.Name} V{package.Version} eligible for install - installed version: {installedVersion}");
            EngineInstallationState installationState = _engineInstallationProvider.InstallationState;
            int engineManagedVersion = _engineContractProvider.Version;
            bool eligibleForInstall = (installationState == EngineInstallationState.NotInstalled || 
                                       installationState == EngineInstallationState.Unknown) &&
                                        package.Version?.Major == engineManagedVersion;
            Logger.Debug(CultureInfo.InvariantCulture, () => (object) $@"ShouldInstall: {eligibleForInstall}, installation state: {installationState}, engine major version: {engineManagedVersion}");
            return eligibleForInstall;
        }

        protected override async Task InstallInternal(Package package)
        {
            Logger.Trace(CultureInfo.InvariantCulture, () => (object) $@"Install package {package.Name} V{package.Version}");
            // The search covers TargetPath and all its subdirectories, so an .msi in any nested
            // folder counts toward the single-package check below.
            var installerPaths = (FileSystem.DirectoryInfo.FromDirectoryName(TargetPath)).GetFiles("*.msi", SearchOption.AllDirectories);
            try
            {
              
                // Zero matches and two or more matches both throw here. The catch below still
                // handles this case, so it also sets the error flag and is reported.
                if (installerPaths.Length != 1)
                    throw new PackageManagerException("Engine installation: ambiguous setup package" );
                // Waits for the Windows Installer service to be free, because msiexec runs one
                // installation at a time.
                await _msiServiceStateProvider.WaitServiceFreeAsync(AuraPackageInstaller.EngineInstallationTimeout, CancellationToken.None).ConfigureAwait(false);                
                // InstallMSI reports failure only through its return value, so a false result is
                // turned into an exception here to reach the shared error handling.
                if (!(await InstallMSI(installerPaths[0].FullName).ConfigureAwait(false)))
                    throw new PackageManagerException("Engine installation failed");
            }
            catch (Exception e)
            {
               
                // The flag is set before reporting and rethrowing, so it stays true even if the
                // caller handles the rethrown exception.
                _auraPackageInstallationErrorManager.InstallationFailed = true;
                
                ExceptionPolicy.ReportException(e, new Dictionary<string, object>
                    {
                        { "Id", package.Name },
                        { "Version", package.Version },
                        {"Link", package.Link }
                    
                    });
              
                
                // The diagnostics report runs in the background and is not awaited, so the rethrow
                // below happens at once whatever the report does.
                _ = Task.Run(async () => await _diagnosticsLauncher.ReportErrorAsync(e));
                throw;
            }
        }

        private async Task<bool> InstallMSI(string installerPath)
        {
            string tmpPath = FileSystem.Path.GetTempPath();
            var tmpFolderName = GetInstallationLogFileName(FileSystem.Path.GetFileNameWithoutExtension(installerPath));

            try
            {
                // Runs a silent install (/qn) with a verbose log (/l*) written to the temp folder.
                // REBOOT="ReallySuppress" stops msiexec from restarting the machine itself.
                using (var installProcess = _processManager.Start(new ProcessStartInfo("msiexec", $"/i \"{installerPath}\" /qn /l* \"{Path.Combine(tmpPath, tmpFolderName)}\" REBOOT=\"ReallySuppress\" /q")
                {
                    CreateNoWindow = true,
                    UseShellExecute = false
                }))
                {
                    // A null process handle is treated as a failed start rather than dereferenced.
                    if (installProcess == null)
                    {
                        Logger.Error("Failed starting msiexec process");
                        return false;
                    }

                    // WaitForExit blocks its thread, so it runs on a thread-pool thread. A true
                    // result means the process exited within the timeout; false means it is still
                    // running.
                    if (await Task
                            .Run(() =>
                                installProcess.WaitForExit(
                                    (int)(AuraPackageInstaller.EngineInstallationTimeout.TotalMilliseconds)))
                            .ConfigureAwait(false))
                    {
                        switch (installProcess.ExitCode)
                        {
                            // Windows Installer exit codes 1641 and 3010 mean success with a
                            // restart started or required. Since reboot is suppressed, both count
                            // as a successful install here.
                            case 0:
                            case 1641:
                            case 3010:
                                Logger.Info(CultureInfo.InvariantCulture, () => (object)
                                    $"Engine installation process exited with code {installProcess.ExitCode}");
                                return true;
                            default:
                                Logger.Error(CultureInfo.InvariantCulture, () => (object)
                                    $"Engine installation process exited with error code {installProcess.ExitCode}");
                                return false;
                        }
                    }
                   
                    Logger.Error("Engine installation process exited with timeout {0}", AuraPackageInstaller.EngineInstallationTimeout);
                    return false;

                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Failed launching engine installation process");
                return false;
            }
        }

        /// <summary>
        /// The name joins a fixed prefix, the product version, the local time to the second and the
        /// installer file name, then replaces spaces with underscores. For example, "setup" becomes
        /// the last part, so the name ends in "_setup.log".
        /// </summary>
        private static string GetInstallationLogFileName(string installationTaskName)
        {
            return
                $"{string.Format("{0}_{1}_{2:yyyyMMdd_HHmmss}_{3}.log", (object)"Intel_Unison_Engine_setup", (object) Defs.ProductVersionString, (object) DateTime.Now, (object) installationTaskName).Trim().Replace(' ', '_')}";
        }
    }
}
