/*
 * Turns a key string of the form Hive, optionally suffixed (x86) or (x64) and optionally followed
 * by :SubKey, into an open IRegistryKey. The hive part selects the registry view and hive. The
 * part after the colon is opened read-only or created for writing. Expected access failures are
 * logged and come back as null.
 */
using System;
using System.Globalization;
using System.IO;
using System.Security;
using System.Security.AccessControl;
using Microsoft.Win32;

using Foundation.Annotations;
using NLog;

namespace Foundation.Common.Data.Persistence.Registry
{
    #nullable enable
    public sealed class RegistryKeyFactory : IRegistryKeyFactory
    {
        /// <summary>
        /// Rights requested when a subkey is opened read-only.
        /// </summary>
        public const RegistryRights ReadOnlyRights = RegistryRights.ExecuteKey;

        private static readonly ILogger s_log = LogManager.GetCurrentClassLogger();

        public IRegistryKey? OpenKey(string key, bool readOnly)
        {
            Check.NotNull(key, nameof(key));

            // For "LocalMachine(x86):Software\App" this gives ["LocalMachine(x86)",
            // "Software\App"], the 32-bit view and hive text "LocalMachine". A second colon yields
            // three parts and the exception at the end of the method.
            var parts = key.Split(':');
            var registryHiveText = parts[0];
            var registryView = RegistryView.Default;
            if (registryHiveText.EndsWith("(x86)", StringComparison.OrdinalIgnoreCase))
            {
                registryView = RegistryView.Registry32;
                // 5 is the length of both the "(x86)" and "(x64)" suffixes.
                registryHiveText = registryHiveText.Substring(0, registryHiveText.Length - 5);
            }
            else if (registryHiveText.EndsWith("(x64)", StringComparison.OrdinalIgnoreCase))
            {
                registryView = RegistryView.Registry64;
                registryHiveText = registryHiveText.Substring(0, registryHiveText.Length - 5);
            }

            // Hive names match case-insensitively. Text that is not an enum name falls back to the
            // aliases below, and anything else leaves the enum default, which OpenRegistryKey
            // rejects when a subkey follows.
            if (!Enum.TryParse<RegistryHive>(registryHiveText, true, out var registryHive))
            {
                registryHive = registryHiveText.ToUpperInvariant() switch
                {
                    "H" => RegistryHive.CurrentUser,
                    "USERS" => RegistryHive.Users,
                    "Y" => RegistryHive.LocalMachine,
                    _ => default
                };
            }

            // Without a subkey the hive root is opened directly. readOnly is not applied here, and
            // the hive is not limited to the three checked in OpenRegistryKey.
            if (parts.Length == 1)
                return new RegistryKey(Microsoft.Win32.RegistryKey.OpenBaseKey(registryHive, registryView));

            if (parts.Length == 2)
            {
                var subKey = parts[1];
                return OpenRegistryKey(registryHive, subKey, registryView, readOnly);
            }

            throw new ArgumentOutOfRangeException(nameof(key), key, "Key should contain at most one ':' character.");
        }

#pragma warning disable CA1416
        private static RegistryKey? OpenRegistryKey(RegistryHive registryHive, string subKey, RegistryView registryView, bool readOnly)
        {
            // Only these three hives are accepted for subkey access; any other value, including an
            // unrecognised hive name, throws.
            if (registryHive != RegistryHive.LocalMachine && registryHive != RegistryHive.CurrentUser && registryHive != RegistryHive.Users)
                throw new ArgumentOutOfRangeException(nameof(registryHive), registryHive, "Supported registry hives are LocalMachine, CurrentUser and Users.");

            Check.NotNull(subKey, nameof(subKey));

            // The base key is disposed when the block exits; only the opened subkey is returned.
            using (var hive = Microsoft.Win32.RegistryKey.OpenBaseKey(registryHive, registryView))
            {
                try
                {
                    // Read-only opens return null for a missing subkey, while writable opens
                    // create the path instead.
                    var registryKey = readOnly ? hive.OpenSubKey(subKey, RegistryKeyPermissionCheck.ReadSubTree, ReadOnlyRights) : hive.CreateSubKey(subKey, RegistryKeyPermissionCheck.ReadWriteSubTree);
                    return registryKey != null ? new RegistryKey(registryKey) : null;
                }
                catch (Exception e)
                {
                    s_log.Error(e, CultureInfo.InvariantCulture, "Could not open subkey '{0}'.", subKey);

                    // These four exception kinds mean the key could not be reached and yield null;
                    // anything else is rethrown after being logged.
                    if (e is IOException || e is UnauthorizedAccessException || e is ObjectDisposedException || e is SecurityException)
                        return null;

                    throw;
                }
            }
        }
#pragma warning restore CA1416
    }
    #nullable restore
}
