namespace Calvotor.Sdk.Setup.Actions.Reboot
{
    /// <summary>
    /// Whether an earlier action asked for a restart.
    /// </summary>
    public interface INeedRebootProvider
    {
        bool NeedReboot { get; }
    }
}
