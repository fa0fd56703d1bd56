using System;
using System.Collections.Generic;
using System.IO;
using System.Security;
using Microsoft.Win32;
using NLog;

namespace Foundation.Common.Products
{
    /// <summary>
    /// Reads the installed products from the uninstall lists of the machine (64-bit and 32-bit
    /// views) and of the current user.
    /// </summary>
    public sealed class InstalledProductsProvider : IInstalledProductsProvider
    {
        private const string UninstallKeyPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";

        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

        /// <inheritdoc />
        public IEnumerable<Product> EnumerateInstalledProducts()
        {
            // On a 64-bit system, both registry views of the machine's list are read. Nothing is
            // deduplicated, so one key name can appear more than once.
            var views = Environment.Is64BitOperatingSystem
                ? new[] { RegistryView.Registry64, RegistryView.Registry32 }
                : new[] { RegistryView.Default };

            foreach (var view in views)
            {
                foreach (var product in Enumerate(RegistryHive.LocalMachine, view))
                    yield return product;
            }

            // The current user's list is read in the default view only.
            foreach (var product in Enumerate(RegistryHive.CurrentUser, RegistryView.Default))
                yield return product;
        }

        private static IEnumerable<Product> Enumerate(RegistryHive hive, RegistryView view)
        {
            // A yield return is not allowed inside a try that has a catch clause, so entries are
            // collected first. After a read error, the entries gathered so far are still returned.
            var products = new List<Product>();
            try
            {
                using (var baseKey = RegistryKey.OpenBaseKey(hive, view))
                using (var uninstallKey = baseKey.OpenSubKey(UninstallKeyPath, false))
                {
                    // A machine or user without an uninstall key yields no products.
                    if (uninstallKey == null)
                        return products;

                    foreach (var keyName in uninstallKey.GetSubKeyNames())
                    {
                        using (var productKey = uninstallKey.OpenSubKey(keyName, false))
                        {
                            // OpenSubKey returns null for a key that has gone since the names were
                            // listed, so that entry is skipped.
                            if (productKey == null)
                                continue;

                            // Value names are matched case-insensitively, as the registry does.
                            var properties = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                            foreach (var valueName in productKey.GetValueNames())
                            {
                                var value = productKey.GetValue(valueName);
                                if (value != null)
                                    properties[valueName] = value;
                            }

                            products.Add(new Product(keyName, properties));
                        }
                    }
                }
            }
            catch (Exception e) when (e is IOException || e is SecurityException || e is UnauthorizedAccessException)
            {
                Logger.Warn(e, "The installed products of {0} ({1}) could not be read.", hive, view);
            }

            return products;
        }
    }
}
