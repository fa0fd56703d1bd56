/*
 * Shared BootstrapperVariable instances for four variables, each built with the single-name
 * constructor so its bootstrapper and MSI names are identical.
 */
namespace Foundation.Installer.Common
{
    public static class BootstrapperWellKnownVariables
    {
        public static readonly BootstrapperVariable InstallFolder = new BootstrapperVariable("InstallFolder");
        public static readonly BootstrapperVariable RollBack = new BootstrapperVariable("RollBack");
        public static readonly BootstrapperVariable TempBundleFolder = new BootstrapperVariable("TempBundleFolder");
        public static readonly BootstrapperVariable RebootRequired = new BootstrapperVariable("RebootRequired");
    }
}
