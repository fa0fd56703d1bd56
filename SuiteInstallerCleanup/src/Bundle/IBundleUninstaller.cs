namespace Suite.Installer.Cleanup.Bundle
{
    /// <summary>
    /// Runs a bundle's own quiet uninstall.
    /// </summary>
    public interface IBundleUninstaller
    {
        /// <summary>
        /// Returns the bundle's exit code, or -1 when it could not be run.
        /// </summary>
        int UninstallBundle(BundlePackage bundle);
    }
}
