/*
 * Opens, and cleans up, the product's system-wide and per-user software registry keys; each
 * cleanup takes a force flag.
 */
using Microsoft.Win32;

namespace Foundation.Installer.Common
{
    public interface IRegistryKeyCatalog
    {
        RegistryKey OpenSystemSoftwareProductKey();

        RegistryKey OpenUserSoftwareProductKey();

        void CleanupSystemSoftwareProductKey(bool force);

        void CleanupUserSoftwareProductKey(bool force);
    }
}
