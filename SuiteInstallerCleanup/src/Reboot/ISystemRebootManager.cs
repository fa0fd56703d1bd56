namespace Suite.Installer.Cleanup.Reboot
{
    /// <summary>
    /// Restarts the machine.
    /// </summary>
    public interface ISystemRebootManager
    {
        void Reboot();
    }
}
