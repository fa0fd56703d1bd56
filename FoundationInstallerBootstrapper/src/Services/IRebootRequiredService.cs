namespace Foundation.Installer.Bootstrapper.Services
{
    public interface IRebootRequiredService
    {
        /// <summary>
        /// Whether the packages applied so far left work for a restart.
        /// </summary>
        bool GetIsRebootRequired();
    }
}
