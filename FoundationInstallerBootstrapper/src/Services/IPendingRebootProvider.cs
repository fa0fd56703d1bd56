namespace Foundation.Installer.Bootstrapper.Services
{
    internal interface IPendingRebootProvider
    {
        /// <summary>
        /// A restart this product asked for has not happened yet.
        /// </summary>
        bool IsRebootPending { get; }

        /// <summary>
        /// The previous product's uninstall still waits for a restart.
        /// </summary>
        bool IsTornetorRebootPending { get; }
    }
}
