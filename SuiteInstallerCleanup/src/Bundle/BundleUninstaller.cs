using System;
using Foundation.Annotations;
using Foundation.SystemInstallation.Process;
using NLog;

namespace Suite.Installer.Cleanup.Bundle
{
    /// <summary>
    /// Runs the cached bundle executable with /uninstall /quiet /norestart, so that the reboot is
    /// left to the cleanup.
    /// </summary>
    internal sealed class BundleUninstaller : IBundleUninstaller
    {
        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Each bundle run is given up to ten minutes.
        /// </summary>
        private static readonly TimeSpan Timeout = TimeSpan.FromMinutes(10);

        private readonly IProcessRunner _processRunner;

        public BundleUninstaller(IProcessRunner processRunner)
        {
            Check.NotNull(processRunner, nameof(processRunner));

            _processRunner = processRunner;
        }

        public int UninstallBundle(BundlePackage bundle)
        {
            // A null or empty cache path returns -1 without starting a process, which is the
            // interface's "could not be run" code.
            if (string.IsNullOrEmpty(bundle.PackageCachePath))
            {
                Logger.Warn("Bundle {0} has no cached executable", bundle.RegistryKey);
                return -1;
            }

            // The path is quoted, so a cache path with spaces stays one argument.
            return _processRunner.RunProcess($"\"{bundle.PackageCachePath}\" /uninstall /quiet /norestart", Timeout, ProcessRunOptions.KillOnTimeout);
        }
    }
}
