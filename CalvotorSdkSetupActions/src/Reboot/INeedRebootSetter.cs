namespace Calvotor.Sdk.Setup.Actions.Reboot
{
    /// <summary>
    /// Records that a restart is needed.
    /// </summary>
    public interface INeedRebootSetter
    {
        void SetNeedReboot();
    }
}
