namespace Foundation.Installer.Bootstrapper.Services
{
    /// <summary>
    /// Moves a machine from the previous product: marks the migration and runs its uninstaller.
    /// </summary>
    internal interface ITornetorMigrationService
    {
        bool WriteTornetorMigrationFlag();

        void StartTornetorUninstaller();
    }
}
