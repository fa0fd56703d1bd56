namespace Suite.Installer.Cleanup
{
    /// <summary>
    /// Removes the product from the machine by running the registered cleanup operations.
    /// </summary>
    public interface IInstallationCleanup
    {
        void CleanupInstallation();
    }
}
