/*
 * Uninstalls an MSI package by finding its product codes among registry subkeys and running the
 * quiet uninstall command stored for each match. UninstallMsi first searches the installer
 * products key for the package's main product codes. It then searches the Uninstall key, once for
 * each view that SystemInstallationUtils.ExecuteAllViewsRegistryOperation passes in, for the
 * dependency product codes. Both searches share one set of commands already run, so a command
 * reached twice runs only once. Before each command it waits for the installer service, and each
 * process gets ten minutes before it is killed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Foundation.Annotations;
using Foundation.SystemInstallation.Process;
using Microsoft.Extensions.Logging;
using Microsoft.Win32;

namespace Foundation.SystemInstallation.Msi
{
    internal sealed class MsiUninstaller : IMsiUninstaller
    {
        private readonly ILogger m_logger;
        private readonly IProcessRunner m_processRunner;
        private readonly IMsiServiceStateProvider m_serviceStateProvider;

        public MsiUninstaller(
            ILogger<MsiUninstaller> logger,
            [NotNull] IProcessRunner processRunner,
            [NotNull] IMsiServiceStateProvider serviceStateProvider)
        {
            // All three dependencies are checked before any field is set, so a constructed
            // instance never holds a null collaborator.
            Check.NotNull(
                value: processRunner,
                parameterName: nameof(processRunner));
            Check.NotNull(
                value: serviceStateProvider,
                parameterName: nameof(serviceStateProvider));
            Check.NotNull(
                value: logger,
                parameterName: nameof(logger));
            m_processRunner = processRunner;
            m_serviceStateProvider = serviceStateProvider;
            m_logger = logger;
        }

        /// <inheritdoc />
        public int[] UninstallMsi(
            MsiPackage package,
            string args,
            TimeSpan serviceFreeTimeout)
        {
            // With no main and no dependency product codes there is nothing to uninstall, so no
            // exit codes are returned.
            if (!package.InstallationProductCode.Any() && package.DependencyInstallationProductCode.Count == 0)
            {
                return Array.Empty<int>();
            }

            m_logger
                .LogTrace(
                    message: "Uninstalling MSI with code '{package}'.",
                    args: package);
            var exitCodes = new List<int>();
            // Ordinal comparison makes the duplicate check exact and case-sensitive, so two
            // commands that differ only in letter case are both run.
            var registryKeyComparer = StringComparer.Ordinal;
            using (var localMachineKey = RegistryKey.OpenBaseKey(hKey: RegistryHive.LocalMachine,
                       view: RegistryView.Default))
            {
                // Main product codes are looked up only in the default registry view, while
                // dependency codes are looked up in every view passed to the action below.
                using (var openSubKey = localMachineKey.OpenSubKey(name: "SOFTWARE\\Classes\\Installer\\Products"))
                {
                    // Despite its name, this set collects quiet uninstall command strings rather
                    // than product codes. Sharing it across both searches means a dependency whose
                    // command matches one already run is skipped.
                    var foundProductCodes = new HashSet<string>(registryKeyComparer);
                    // A null subKeyName makes IterateUninstallKeys read QuietUninstallString
                    // directly from each matching product-code subkey.
                    exitCodes.AddRange(collection: IterateUninstallKeys(
                        guidsToRemove: package.InstallationProductCode,
                        productsRootKey: openSubKey,
                        subKeyName: null,
                        uninstallArgs: args,
                        serviceFreeTimeout: serviceFreeTimeout,
                        foundProductCodes: foundProductCodes));
                    SystemInstallationUtils
                        .ExecuteAllViewsRegistryOperation(
                            action: view =>
                            {
                                using (var baseKey = RegistryKey.OpenBaseKey(
                                           hKey: RegistryHive.LocalMachine,
                                           view: view))
                                {
                                    using (var krkey = baseKey
                                               .OpenSubKey(name: "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall"))
                                    {
                                        // If the Uninstall key is missing, OpenSubKey returns null,
                                        // and IterateUninstallKeys would throw when it reads its
                                        // subkey names.
                                        exitCodes
                                            .AddRange(
                                                collection: IterateUninstallKeys(
                                                    guidsToRemove: package
                                                        .DependencyInstallationProductCode,
                                                    productsRootKey: krkey,
                                                    subKeyName: null,
                                                    uninstallArgs: args,
                                                    serviceFreeTimeout: serviceFreeTimeout,
                                                    foundProductCodes: foundProductCodes));
                                    }
                                }
                            });
                    // Exit codes come in run order: main products in subkey order first, then
                    // dependencies view by view. When no subkey matches, the array is empty.
                    return exitCodes.ToArray();
                }
            }
        }

        /// <summary>
        /// Iterate over all product directories below the given root key, look if the packages to delete is present
        /// and if yes, execute the quiet uninstall command stored in the registry with the uninstallation parameter.
        /// </summary>
        /// <returns>Exit codes of quietly uninstalled programs.</returns>
        private int[] IterateUninstallKeys(
            IEnumerable<Guid> guidsToRemove,
            RegistryKey productsRootKey,
            string subKeyName,
            string uninstallArgs,
            TimeSpan serviceFreeTimeout,
            HashSet<string> foundProductCodes)
        {
            var exitCodes = new List<int>();
            // Each subkey name is parsed as a GUID. Names that don't parse are skipped without
            // logging. Guid.TryParse accepts both braced and plain hyphenated forms, so either
            // spelling can match.
            var subKeyNames = productsRootKey.GetSubKeyNames();
            foreach (var subKey in subKeyNames)
            {
                if (Guid.TryParse(
                        input: subKey,
                        result: out var g) && guidsToRemove.Contains(g))
                {
                    // With a non-empty subKeyName the value is read from that child of the product
                    // key; for example, product key "P" with subKeyName "S" opens "P\S". Both
                    // calls in UninstallMsi pass null.
                    using (var krkeysearch = productsRootKey.OpenSubKey(
                               name: string.IsNullOrEmpty(subKeyName)
                                   ? subKey
                                   : subKey + "\\" + subKeyName))
                    {
                        // If the subkey can't be opened, krkeysearch is null, and the
                        // null-conditional treats this like a missing value: an error is logged
                        // and no exit code is added.
                        var oquietUninstallCommand = krkeysearch?.GetValue(name: "QuietUninstallString");
                        if (oquietUninstallCommand == null)
                        {
                            m_logger
                                .LogError(
                                    message:
                                    "No quiet uninstall information was found for msi product. Manual uninstallation is needed manually. Product identifier {identifier}.",
                                    args: subKey);
                            continue;
                        }

                        var quietUninstallCommand = oquietUninstallCommand.ToString();
                        // HashSet.Add returns false when the command is already present, which
                        // skips a product reached again through another view or another matching
                        // code.
                        if (!foundProductCodes.Add(item: quietUninstallCommand))
                        {
                            m_logger.LogDebug(
                                message: "Skipped product with already known uninstall command. {command}",
                                args: quietUninstallCommand);
                            continue;
                        }

                        // Each uninstall waits up to serviceFreeTimeout for the installer service
                        // before it starts, so consecutive uninstall processes are started one
                        // after another.
                        m_serviceStateProvider.WaitServiceFree(timeout: serviceFreeTimeout);
                        // The arguments are appended to the stored command after a single space,
                        // and the whole string is passed as the file name. The run is capped at
                        // ten minutes with kill on timeout, and the returned value is recorded as
                        // the exit code.
                        exitCodes.Add(
                            item: m_processRunner.RunProcess(
                                fileName: quietUninstallCommand + " " + uninstallArgs,
                                timeout: TimeSpan.FromMinutes(10.0),
                                options: ProcessRunOptions.KillOnTimeout));
                    }
                }
            }

            return exitCodes.ToArray();
        }
    }
}
