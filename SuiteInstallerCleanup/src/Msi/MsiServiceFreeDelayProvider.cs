using System;

namespace Suite.Installer.Cleanup.Msi
{
    /// <summary>
    /// Five minutes, the wait the installer gives another running installation before it goes on.
    /// </summary>
    internal sealed class MsiServiceFreeDelayProvider : IMsiServiceFreeDelayProvider
    {
        public TimeSpan Timeout { get; } = TimeSpan.FromMinutes(5);
    }
}
