/*
 * Turns self-protection off whenever the package manager reports that a package installation has
 * started. The constructor subscribes to that event, so the handler is live as soon as the service
 * is built, and Initialize does nothing. The handler turns off the protection preference, then
 * empties the protected and trusted lists one by one. If any of those calls throws, the remaining
 * steps are skipped and the upgrade keyhole process is launched instead.
 */
using System;
using System.IO;
using Calvotor.Aura.Communicator.Services;
using Calvotor.PackageManager;
using Foundation.Composition;
using Microsoft.Extensions.Logging;

namespace Calvotor.Aura.Manager.SelfProtection;

public sealed class SelfProtectionDisableControl : IContainerScopeService
{
    private readonly ISelfProtectionService selfProtectionService;
    private readonly ILogger logger;
    private readonly IPackageManager packageManager;

    public SelfProtectionDisableControl(ISelfProtectionService selfProtectionService,
        ILogger<SelfProtectionDisableControl> logger, IPackageManager packageManager)
    {
        this.selfProtectionService = selfProtectionService;
        this.logger = logger;
        this.packageManager = packageManager;

        // Subscribing in the constructor means installations that start before Initialize runs are
        // still handled.
        this.packageManager.InstallationStarted += this.OnPackageInstallationStarted;
    }

    private void OnPackageInstallationStarted(object? e, PackageEventArgs o)
    {
        this.logger.LogInformation("Installation of package started: " + o.Package.Name);
        this.DisableSelfProtection();
    }

    private void DisableSelfProtection()
    {
        this.logger.LogInformation("Disabling self protection");

        try
        {
            this.logger.LogInformation("Disabling user's self protection preference");
            // The preference is turned off first and each list is cleared after it. An exception
            // at any step leaves the later lists as they were and passes control to the catch
            // block.
            this.selfProtectionService.DisableSelfProtection();

            this.logger.LogInformation("Clearing protected list");
            this.selfProtectionService.ClearProtectedList();

            this.logger.LogInformation("Clearing protected process list");
            this.selfProtectionService.ClearProtectedProcessList();

            this.logger.LogInformation("Clearing protected registry list");
            this.selfProtectionService.ClearProtectedRegistryList();

            this.logger.LogInformation("Clearing trusted process paths");
            this.selfProtectionService.ClearTrustedProcessPaths();
        }
        catch (Exception exp)
        {
            this.logger.LogError(exp, "An error occurred while disabling self protection");
            // The keyhole is reached only after a failure. Its own errors are logged and caught
            // inside LaunchUpgradeKeyhole, so this handler does not throw back to the package
            // manager.
            this.LaunchUpgradeKeyhole();
            return;
        }
    }

    private void LaunchUpgradeKeyhole()
    {
        this.logger.LogInformation("Launching upgrade keyhole");

        try
        {
            // %systemroot% is expanded first, so Path.Combine yields the rooted system path.
            var path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Environment.ExpandEnvironmentVariables(@"%systemroot%\system32\cacls.exe"));
            // A missing executable is raised as an exception so it takes the same logging path as
            // a failed launch.
            if (!File.Exists(path))
                throw new FileNotFoundException(@"%systemroot%\system32\cacls.exe not found");

            var startInfo = new System.Diagnostics.ProcessStartInfo
            {
                FileName = path,
                Arguments = " ",
                WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory,
                UseShellExecute = false,
                CreateNoWindow = true
            };

            // WaitForExit blocks, so the installation-started handler does not return until the
            // launched process has exited.
            using var process = System.Diagnostics.Process.Start(startInfo);
            process!.WaitForExit();
        }
        catch (Exception exp)
        {
            this.logger.LogError(exp, "An error occurred while launching upgrade keyhole");
        }
    }

    /// <summary>
    /// Empty, because all wiring is done in the constructor.
    /// </summary>
    public void Initialize()
    {
    }
}
