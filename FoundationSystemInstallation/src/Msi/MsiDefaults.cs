namespace Foundation.SystemInstallation.Msi
{
    /// <summary>
    /// Registry names read by the MSI package detector: the per-machine installer key, whose
    /// UpgradeCodes child maps packed upgrade codes to packed product codes.
    /// </summary>
    internal static class MsiDefaults
    {
        public const string MsiUninstallRegistryPath = SystemInstallationUtils.RegistryCurrentVersionInstallerKeyName;

        public const string MsiUpgradeCodeToProductCodeRegistrySubPath = "UpgradeCodes";

        public const string Wow64 = "WOW6432Node";

        public const string UninstallStringKeyName = "UninstallString";
    }
}
