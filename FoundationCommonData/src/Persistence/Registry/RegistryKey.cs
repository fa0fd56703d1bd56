/*
 * Wraps a Microsoft.Win32.RegistryKey behind IRegistryKey by forwarding each member to it
 * unchanged. Any subkey the wrapped key returns is wrapped in another instance of this class.
 */
using Microsoft.Win32;
using System.Security.AccessControl;


namespace Foundation.Common.Data.Persistence.Registry
{
    /// <summary>
    /// Provides an abstraction onto a <see cref="Microsoft.Win32.RegistryKey"/>.
    /// </summary>
    #nullable enable
    public sealed class RegistryKey : IRegistryKey
    {
        /// <summary>
        /// Owned by this wrapper; Dispose closes it.
        /// </summary>
        private readonly Microsoft.Win32.RegistryKey _registryKey;

        public RegistryKey(Microsoft.Win32.RegistryKey registryKey)
        {
            // The key is not checked for null, so a null key fails only when a member is first
            // used.
            _registryKey = registryKey;
        }

        /// <inheritdoc />
        public string Name => _registryKey.Name;

        /// <inheritdoc />
        public RegistryView View => _registryKey.View;

        /// <inheritdoc />
        public void Dispose()
        {
            _registryKey.Dispose();
        }

        /// <inheritdoc />
        public void DeleteSubKeyTree(string subkey, bool throwOnMissingSubKey)
        {
            _registryKey.DeleteSubKeyTree(subkey, throwOnMissingSubKey);
        }

        /// <inheritdoc />
        public object? GetValue(string name, object? defaultValue, RegistryValueOptions options)
        {
            return _registryKey.GetValue(name, defaultValue, options);
        }

        /// <inheritdoc/>
        public string[] GetSubKeyNames()
        {
            return _registryKey.GetSubKeyNames();
        }

        /// <inheritdoc />
        public string[] GetValueNames()
        {
            return _registryKey.GetValueNames();
        }

        /// <inheritdoc />
        public void DeleteValue(string name, bool throwOnMissingValue)
        {
            _registryKey.DeleteValue(name, throwOnMissingValue);
        }

        /// <inheritdoc />
        public void SetValue(string name, object value, RegistryValueKind valueKind)
        {
            _registryKey.SetValue(name, value, valueKind);
        }

        /// <inheritdoc />
        public IRegistryKey CreateSubKey(string subkey, RegistryKeyPermissionCheck permissionCheck)
        {
            // CreateSubKey creates any missing levels of the path and opens the result for the
            // given permission check.
            return new RegistryKey(_registryKey.CreateSubKey(subkey, permissionCheck));
        }

        /// <inheritdoc />
        public IRegistryKey? OpenSubKey(string name, RegistryKeyPermissionCheck permissionCheck, RegistryRights rights)
        {
            // OpenSubKey returns null when the subkey does not exist. That null is passed on
            // rather than wrapped, so callers must check it.
            var subKey = _registryKey.OpenSubKey(name, permissionCheck, rights);
            if (subKey == null)
                return null;

            return new RegistryKey(subKey);
        }
    }
    #nullable restore
}
