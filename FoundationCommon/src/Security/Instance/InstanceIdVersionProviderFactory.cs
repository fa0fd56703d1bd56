using System;
using Foundation.Annotations;
using Microsoft.Win32;

namespace Foundation.Common.Security.Instance
{
    public static class InstanceIdVersionProviderFactory
    {
        /// <summary>
        /// A generation kept in the current user's registry key under the value name; the first
        /// read stores generation 1 when none is there.
        /// </summary>
        public static IInstanceIdVersionProvider Create(string registryKey, string valueName)
        {
            Check.NotEmpty(registryKey, nameof(registryKey));
            Check.NotEmpty(valueName, nameof(valueName));

            return new RegistryVersionProvider(registryKey, valueName);
        }

        private sealed class RegistryVersionProvider : IInstanceIdVersionProvider
        {
            private readonly string _registryKey;
            private readonly string _valueName;

            public RegistryVersionProvider(string registryKey, string valueName)
            {
                _registryKey = registryKey;
                _valueName = valueName;
            }

            public int Version
            {
                get
                {
                    // Creates the key when it is absent, so a first read also leaves the key
                    // behind.
                    using var key = Registry.CurrentUser.CreateSubKey(_registryKey);
                    if (key == null)
                    {
                        // Nothing is stored here, so each read falls back to 1 again.
                        return 1;
                    }

                    // Only a DWORD value reads back as int; a value of any other kind is
                    // overwritten with 1.
                    if (key.GetValue(_valueName) is int version)
                    {
                        return version;
                    }

                    key.SetValue(_valueName, 1, RegistryValueKind.DWord);
                    return 1;
                }
            }
        }
    }
}
