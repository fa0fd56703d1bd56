namespace Suite.Installer.Cleanup.InnoSetup
{
    /// <summary>
    /// Runs an Inno Setup installation's own silent uninstall.
    /// </summary>
    public interface IInnoSetupUninstaller
    {
        /// <summary>
        /// Returns the uninstaller's exit code, or -1 when it could not be run.
        /// </summary>
        int UninstallPackage(InnoSetupPackage package);
    }
}
