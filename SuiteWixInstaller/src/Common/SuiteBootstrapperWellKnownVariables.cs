using Foundation.Installer.Common;

namespace Suite.WixInstaller.Common
{
    /// <summary>
    /// The suite bundle's own variables, beside <see cref="BootstrapperWellKnownVariables"/>.
    /// Each of these uses one name for both the bootstrapper variable and the MSI property.
    /// </summary>
    public static class SuiteBootstrapperWellKnownVariables
    {
        public static readonly BootstrapperVariable AvAuraUninstallParams = new BootstrapperVariable("AvAuraUninstallParams");
        public static readonly BootstrapperVariable AvRealTimeProtectionDriverApplyAfterReboot = new BootstrapperVariable("AvRealTimeProtectionDriverApplyAfterReboot");
    }
}
