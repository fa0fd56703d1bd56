/*
 * Detects an installed MSI package in the local machine registry from a project identifier, and
 * gathers its product codes and related installer paths. TryGetMsiPackage converts the project id
 * with SystemInstallationUtils.RevertGuid into an upgrade code and collects the matching product
 * codes from the uninstall registry path and its Wow64 counterpart. It converts each product code
 * the same way to get dependency codes, then gathers string paths from three registry passes. The
 * registry enumerators are lazy iterators that throw IOException when a key or value disappears
 * between listing and opening, and the caller retries the whole detection on that exception.
 */
using Foundation.Annotations;
using Microsoft.Extensions.Logging;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;


namespace Foundation.SystemInstallation.Msi
{
    /// <summary>
    /// Both fields are readonly and nothing is cached, so each call reads the registry afresh and
    /// reflects its state at that moment.
    /// </summary>
    internal sealed class MsiPackageDetector : IMsiPackageDetector
    {
        private readonly ILogger logger;
        /// <summary>
        /// Supplies the directory that values from the first pass of
        /// EnumerateDependenciesCachePaths must lie under; it is queried once for each registry
        /// value examined.
        /// </summary>
        private readonly IMsiPackageCachePathProvider packageCachePathProvider;

        public MsiPackageDetector(ILogger<MsiPackageDetector> logger, IMsiPackageCachePathProvider packageCachePathProvider)
        {
            Check.NotNull(logger, nameof(logger));
            Check.NotNull(packageCachePathProvider, nameof(packageCachePathProvider));
            this.logger = logger;
            this.packageCachePathProvider = packageCachePathProvider;
        }

        /// <summary>
        /// Runs the whole detection again from the start whenever an IOException escapes, with no
        /// delay between attempts. The exception filter lets tries 1 to 4999 retry, so the 5000th
        /// consecutive failure propagates to the caller. Exceptions of other types propagate at
        /// once. Returns false, with package set to default, when no product code matches the
        /// converted upgrade code.
        /// </summary>
        public bool TryGetMsiPackage(Guid projectId, [MaybeNullWhen(false)] out MsiPackage package)
        {
            logger.LogTrace("MSI detector triggered with productId: [ {guid} ]", projectId);
            int tryCounter = 0;
            while (true)
            {
                tryCounter++;
                try
                {
                    var installationUpgradeCode = SystemInstallationUtils.RevertGuid(projectId);
                    // Both registry enumerators are lazy, so their IOExceptions are raised while
                    // these sets are built, inside the try block, which is what lets the retry
                    // cover them.
                    HashSet<Guid> productCodes = GetInstallationProductCodes(installationUpgradeCode);
                    if (productCodes.Count > 0)
                    {
                        // Each product code goes through the same RevertGuid conversion as the
                        // project id; the results become the dependency codes searched for in the
                        // third registry pass.
                        var packageDependencyProductCodes = productCodes.Select(code => SystemInstallationUtils.RevertGuid(code)).ToHashSet();
                        var installationActualDependencyCachePaths = GetInstallationDependencyCachePaths(productCodes, packageDependencyProductCodes);
                        package = new MsiPackage(projectId, installationUpgradeCode, productCodes, packageDependencyProductCodes, installationActualDependencyCachePaths);
                        logger.LogDebug("MSI Package detected: [ {package} ]", package);
                        return true;
                    }
                    else
                    {
                        package = default;
                        logger.LogDebug("Could not detect installed package of upgradeCode: [ {code} ]", projectId);
                        return false;
                    }
                }
                catch (IOException e) when (tryCounter < 5000)
                {
                    logger.LogWarning(e, "MsiPackage detection failed, this is the retry no. {tryCounter}", tryCounter);
                    continue;
                }
            }
        }

        /// <summary>
        /// Appending the separator makes Uri treat the parent's last segment as a directory. With
        /// C:\Cache the effective base would be C:\, so C:\CacheOther\a.msi would also match; with
        /// C:\Cache\ the path C:\Cache\a.msi matches and C:\CacheOther\a.msi does not.
        /// </summary>
        private static bool IsDescendantPath(string possiblyParent, string possiblyDescendant)
        {
            var parentUri = new Uri(possiblyParent.EndsWith($"{Path.DirectorySeparatorChar}")
                ? possiblyParent
                : possiblyParent + $"{Path.DirectorySeparatorChar}");
            // The parent must be an absolute path; a descendant value that is not an absolute
            // path is treated as not lying under the parent.
            if (!Uri.TryCreate(possiblyDescendant, UriKind.Absolute, out var descendentUri)) return false;
            return parentUri.IsBaseOf(descendentUri);
        }

        private HashSet<Guid> GetInstallationProductCodes(Guid installationUpgradeCode)
        {
            // Results from the plain uninstall path and the Wow64-prefixed path are merged, so a
            // product code listed under both appears once.
            return EnumerateProductCodesByUpgradeCode(MsiDefaults.MsiUninstallRegistryPath, installationUpgradeCode)
                .Concat(EnumerateProductCodesByUpgradeCode($@"{MsiDefaults.Wow64}\{MsiDefaults.MsiUninstallRegistryPath}", installationUpgradeCode))
                .Distinct()
                .ToHashSet();
        }

        /// <summary>
        /// Lazy iterator: the registry keys are opened only when enumeration starts and are
        /// disposed when it finishes or is abandoned. A missing parent key is logged and yields
        /// nothing rather than throwing.
        /// </summary>
        private IEnumerable<Guid> EnumerateProductCodesByUpgradeCode(string keyName, Guid installationUpgradeCode)
        {
            logger.LogTrace("Enumerating '{upgradeCode}' based on '{keyName}'", installationUpgradeCode, keyName);
            using var localKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Default);
            using var uninstallRegistryKey = localKey.OpenSubKey(keyName);
            if (uninstallRegistryKey is null)
            {
                logger.LogError("Registry key '{msiUninstallRegistryPath}' was not found", keyName);
                yield break;
            }

            using var uninstallKeys = uninstallRegistryKey.OpenSubKey(MsiDefaults.MsiUpgradeCodeToProductCodeRegistrySubPath);
            if (uninstallKeys is null)
            {
                logger.LogError("Registry key '{msiUninstallRegistryPath}' doesnt have '{msiUpgradeCodeToProductCodeRegistrySubPath}' child registry key", keyName, MsiDefaults.MsiUpgradeCodeToProductCodeRegistrySubPath);
                yield break;
            }

            var subkeyNames = uninstallKeys.GetSubKeyNames();
            foreach (var subkeyName in subkeyNames)
            {
                // Subkey names are compared as parsed Guids, not as text, so differences in letter
                // case or braces do not prevent a match; names that fail to parse are logged and
                // skipped.
                if (!Guid.TryParse(subkeyName, out Guid upgradeCodeGuid))
                {
                    logger.LogError("Upgrade code '{subkeyValue}' was not in a correct guid format", subkeyName);
                    continue;
                }

                if (upgradeCodeGuid != installationUpgradeCode)
                {
                    continue;
                }

                // The name came from GetSubKeyNames just before, so a null here means the key
                // vanished in between; the IOException makes TryGetMsiPackage retry.
                using var uninstallKey = uninstallKeys.OpenSubKey(subkeyName)
                    ?? throw new IOException($"Registry key '{keyName}\\{MsiDefaults.MsiUpgradeCodeToProductCodeRegistrySubPath}\\{subkeyName}' was not found");

                // Under the matching upgrade-code subkey the product codes are stored as value
                // names, not subkeys; each name that parses as a Guid is yielded.
                var productCodesKeyNames = uninstallKey.GetValueNames();

                foreach (var productCodesKeyName in productCodesKeyNames)
                {
                    if (!Guid.TryParse(productCodesKeyName, out Guid productCode))
                    {
                        logger.LogError("Product code '{subkeyName}' was not in a correct guid format", subkeyName);
                        continue;
                    }

                    yield return productCode;
                }
            }
        }

        private HashSet<string> GetInstallationDependencyCachePaths(IReadOnlyCollection<Guid> installationProductCodes, IReadOnlyCollection<Guid> dependencyInstallationProductCodes)
        {
            // Merges the three passes. The set uses the default ordinal string comparer, so paths
            // differing only in letter case are kept as separate entries.
            return EnumerateDependenciesCachePaths(installationProductCodes, dependencyInstallationProductCodes).Distinct().ToHashSet();
        }

        /// <summary>
        /// All passes read the default-view uninstall path. The first yields string values of each
        /// installation product's Wow64-suffixed key that lie under the package cache path. The
        /// second yields the UninstallString value of those same keys without that filter. The
        /// third yields UninstallString of the dependency product keys in each view handed to its
        /// callback.
        /// </summary>
        private IEnumerable<string> EnumerateDependenciesCachePaths(IReadOnlyCollection<Guid> installationProductCodes, IReadOnlyCollection<Guid> dependencyInstallationProductCodes)
        {
            logger.LogTrace("Enumarating all current machine dependencies");

            // enumerating installed products products by installationUpgradeCode
            {
                using var localKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Default);
                using var uninstallRegistryKey = localKey.OpenSubKey(MsiDefaults.MsiUninstallRegistryPath);
                var productCodeKeyNames = uninstallRegistryKey.GetSubKeyNames();
                foreach (var productCodeKeyName in productCodeKeyNames)
                {
                    if (!Guid.TryParse(productCodeKeyName, out Guid productCode))
                    {
                        continue;
                    }

                    if (!installationProductCodes.Contains(productCode))
                    {
                        continue;
                    }

                    // Products with no Wow64-suffixed subkey are skipped. The plain subkey is
                    // opened only to confirm the product still exists, throwing IOException, and
                    // so a retry, if it has vanished since GetSubKeyNames.
                    using var uninstallKey = uninstallRegistryKey.OpenSubKey(productCodeKeyName + MsiDefaults.Wow64);
                    if (uninstallKey is null)
                    {
                        using var productKey = uninstallRegistryKey.OpenSubKey(productCodeKeyName)
                            ?? throw new IOException($"Registry key '{MsiDefaults.MsiUninstallRegistryPath}\\{productCodeKeyName}' was not found");
                        continue;
                    }

                    // A value listed by GetValueNames but absent when read raises IOException,
                    // which makes the caller retry.
                    var uninstallKeyValueNames = uninstallKey.GetValueNames();
                    foreach (var uninstallKeyValueName in uninstallKeyValueNames)
                    {
                        // Only string values are examined; values of any other registry type are
                        // skipped.
                        object uninstallRegKeyRawValue = uninstallKey.GetValue(uninstallKeyValueName)
                            ?? throw new IOException($"Registry key '{uninstallKey.Name}' doesnt have value '{uninstallKeyValueName}'");
                        if (uninstallRegKeyRawValue is not string uninstallRegKeyValue) continue;

                        // The cache root is requested again for every value; only values whose
                        // text is an absolute path under that root are yielded.
                        if (!IsDescendantPath(packageCachePathProvider.GetPackageCachePath(), uninstallRegKeyValue))
                        {
                            continue;
                        }

                        yield return uninstallRegKeyValue;
                    }
                }
            }

            // enumerating all installed products by given upgradeCode
            {
                // Repeats the first pass's key selection over the same default view, but yields
                // only the UninstallString value of each Wow64-suffixed product key, with no
                // cache-path check; products without that value are skipped.
                using var localKey32 = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Default);
                using var uninstallRegistryKey32 = localKey32.OpenSubKey(MsiDefaults.MsiUninstallRegistryPath);

                var productCodeKeyNames32 = uninstallRegistryKey32.GetSubKeyNames();
                foreach (var productCodeKeyName in productCodeKeyNames32)
                {
                    if (!Guid.TryParse(productCodeKeyName, out Guid productCode))
                    {
                        continue;
                    }

                    if (!installationProductCodes.Contains(productCode))
                    {
                        continue;
                    }

                    using var uninstallKey = uninstallRegistryKey32.OpenSubKey(productCodeKeyName + MsiDefaults.Wow64);
                    if (uninstallKey is null)
                    {
                        using var productKey = uninstallRegistryKey32.OpenSubKey(productCodeKeyName)
                            ?? throw new IOException($"Registry key '{MsiDefaults.MsiUninstallRegistryPath}\\{productCodeKeyName}' was not found");
                        continue;
                    }

                    var uninstallKeyValueName = MsiDefaults.UninstallStringKeyName;
                    object uninstallRegKeyValue = uninstallKey.GetValue(uninstallKeyValueName);
                    if (uninstallRegKeyValue is null) continue;
                    // ToString is used because this value is not restricted to strings, unlike the
                    // first pass, which keeps only string values.
                    yield return uninstallRegKeyValue.ToString();
                }
            }

            // enumerating dependency products in all registry views
            var cacheBundles = new List<string>();
            // Results are collected into a list because yield return cannot appear inside a
            // lambda; they are yielded only after ExecuteAllViewsRegistryOperation returns.
            SystemInstallationUtils.ExecuteAllViewsRegistryOperation(view =>
            {
                using var viewKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, view);
                string registryPath = MsiDefaults.MsiUninstallRegistryPath;
                using var uninstallRegistryKey = viewKey.OpenSubKey(registryPath);
                foreach (var productCodeKeyName in uninstallRegistryKey.GetSubKeyNames())
                {
                    // Dependency codes are matched against the plain product-code subkey here, not
                    // a Wow64-suffixed one, in whichever view the callback receives.
                    if (Guid.TryParse(productCodeKeyName, out Guid productCode) && dependencyInstallationProductCodes.Contains(productCode))
                    {
                        using var uninstallKey = uninstallRegistryKey.OpenSubKey(productCodeKeyName)
                            ?? throw new IOException($"Registry key '{registryPath}\\{productCodeKeyName}' was not found");

                        object uninstallRegKeyValue = uninstallKey.GetValue(MsiDefaults.UninstallStringKeyName);
                        if (uninstallRegKeyValue is not null)
                        {
                            cacheBundles.Add(uninstallRegKeyValue.ToString());
                        }
                    }
                }
            });

            // Because of this buffering, an IOException from the third pass surfaces before any of
            // that pass's paths are yielded, though the first two passes have already produced
            // theirs.
            foreach (string bundleVariableCacheChildPathValue in cacheBundles)
            {
                yield return bundleVariableCacheChildPathValue;
            }
        }
    }
}
