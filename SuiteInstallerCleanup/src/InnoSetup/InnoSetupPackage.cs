using System;
using Microsoft.Win32;

namespace Suite.Installer.Cleanup.InnoSetup
{
    /// <summary>
    /// One installation made by an Inno Setup installer: its Uninstall entry ("{AppId}_is1" in a
    /// registry view) and the uninstall command it registered.
    /// </summary>
    public sealed record InnoSetupPackage(Guid ProjectCode, string RegistryKey, RegistryView RegistryView, string UninstallString);
}
