using Foundation.Annotations;
using Microsoft.Win32;

namespace Foundation.Installer.Common
{
    /// <summary>
    /// The product's keys under SOFTWARE: the machine's, written by the product's packages, and
    /// the current user's, which the installer writes.
    /// </summary>
    internal sealed class RegistryKeyCatalog : IRegistryKeyCatalog
    {
        private readonly string _productKeyPath;

        public RegistryKeyCatalog(IProductInstance productInstance)
        {
            Check.NotNull(productInstance, nameof(productInstance));

            _productKeyPath = @"SOFTWARE\" + productInstance.CanonicalName;
        }

        /// <summary>
        /// Read-only; null while the product is not installed.
        /// </summary>
        public RegistryKey OpenSystemSoftwareProductKey() => Registry.LocalMachine.OpenSubKey(_productKeyPath, false);

        /// <summary>
        /// Created when missing, and writable.
        /// </summary>
        public RegistryKey OpenUserSoftwareProductKey() => Registry.CurrentUser.CreateSubKey(_productKeyPath);

        public void CleanupSystemSoftwareProductKey(bool force) => Cleanup(Registry.LocalMachine, force);

        public void CleanupUserSoftwareProductKey(bool force) => Cleanup(Registry.CurrentUser, force);

        /// <summary>
        /// Deletes the product key when it holds nothing, or whatever it holds when forced.
        /// </summary>
        private void Cleanup(RegistryKey root, bool force)
        {
            using (var key = root.OpenSubKey(_productKeyPath, false))
            {
                if (key == null || (!force && (key.ValueCount > 0 || key.SubKeyCount > 0)))
                {
                    return;
                }
            }

            root.DeleteSubKeyTree(_productKeyPath, false);
        }
    }
}
