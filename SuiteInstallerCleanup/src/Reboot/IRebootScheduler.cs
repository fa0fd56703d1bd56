namespace Suite.Installer.Cleanup.Reboot
{
    /// <summary>
    /// Records that the machine must restart to finish the cleanup.
    /// </summary>
    public interface IRebootScheduler
    {
        void ScheduleReboot();
    }
}
