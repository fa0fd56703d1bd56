using System;
using Microsoft.Win32;

namespace Suite.Installer.Cleanup.Bundle
{
    /// <summary>
    /// One installed bundle of a product: its Uninstall entry (key and registry view) and its
    /// cached bundle executable.
    /// </summary>
    public sealed record BundlePackage(Guid ProjectCode, string RegistryKey, RegistryView RegistryView, string PackageCachePath);
}
