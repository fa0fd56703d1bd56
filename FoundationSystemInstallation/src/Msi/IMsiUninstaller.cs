namespace Foundation.SystemInstallation.Msi
{
    using System;

    /// <summary>
    /// Uninstalls a detected MSI package.
    /// </summary>
    public interface IMsiUninstaller
    {
        /// <summary>
        /// Runs the quiet uninstall of each product of the package with the given extra arguments,
        /// waiting up to the timeout for the installer service to be free before each run.
        /// </summary>
        /// <returns>The exit codes of the uninstall runs.</returns>
        int[] UninstallMsi(MsiPackage package, string args, TimeSpan serviceFreeTimeout);
    }
}
