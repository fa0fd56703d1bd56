namespace Suite.Installer.Cleanup.Reboot
{
    /// <summary>
    /// Whether an operation asked for a restart.
    /// </summary>
    public interface IRebootRequiredStateProvider
    {
        bool NeedReboot { get; }
    }
}
