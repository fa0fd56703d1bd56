namespace Suite.Installer.Cleanup.Service
{
    /// <summary>
    /// Stops the product's watchdog.
    /// </summary>
    public interface IWatchDogService
    {
        void StopWatchDogService();
    }
}
