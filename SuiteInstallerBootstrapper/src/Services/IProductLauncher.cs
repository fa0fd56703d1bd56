namespace Suite.Installer.Bootstrapper.Services
{
    internal interface IProductLauncher
    {
        /// <summary>
        /// Starts the installed product's application.
        /// </summary>
        void Launch();
    }
}
