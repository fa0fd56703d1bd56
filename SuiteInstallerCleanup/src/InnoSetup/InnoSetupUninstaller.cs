using System;
using Foundation.Annotations;
using Foundation.SystemInstallation.Process;
using NLog;

namespace Suite.Installer.Cleanup.InnoSetup
{
    /// <summary>
    /// Runs the registered UninstallString with Inno Setup's silent switches and no restart.
    /// </summary>
    internal sealed class InnoSetupUninstaller : IInnoSetupUninstaller
    {
        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// The same ten-minute limit as the bundle uninstall.
        /// </summary>
        private static readonly TimeSpan Timeout = TimeSpan.FromMinutes(10);

        private readonly IProcessRunner _processRunner;

        public InnoSetupUninstaller(IProcessRunner processRunner)
        {
            Check.NotNull(processRunner, nameof(processRunner));

            _processRunner = processRunner;
        }

        public int UninstallPackage(InnoSetupPackage package)
        {
            // A missing command returns -1 without starting a process.
            if (string.IsNullOrEmpty(package.UninstallString))
            {
                Logger.Warn("Inno setup package {0} has no uninstall command", package.RegistryKey);
                return -1;
            }

            // The stored command is used as is, with the switches appended. It is not quoted here,
            // so any quoting must already be in the stored value.
            return _processRunner.RunProcess(package.UninstallString + " /VERYSILENT /SUPPRESSMSGBOXES /NORESTART", Timeout, ProcessRunOptions.KillOnTimeout);
        }
    }
}
