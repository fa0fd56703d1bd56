namespace Suite.Installer.Bootstrapper.Services
{
    internal interface IDiagnosticsLauncher
    {
        /// <summary>
        /// Starts the diagnostics tool shipped beside the installer.
        /// </summary>
        void Launch();
    }
}
