using System;

namespace Suite.Installer.Cleanup.Msi
{
    /// <summary>
    /// How long an MSI uninstall waits for the Windows Installer service to be free.
    /// </summary>
    public interface IMsiServiceFreeDelayProvider
    {
        TimeSpan Timeout { get; }
    }
}
