/*
 * Writes a plain-text report of the .NET runtimes found on the machine into a file created through
 * the backup. CollectAsyncCore opens the result file and appends four headed sections in a fixed
 * order. The first holds .NET Framework 4-era versions read from the NDP registry tree (GetNET4,
 * then GetNET45), the second older .NET Core versions from the 32-bit registry view, the third the
 * description of the runtime running this process, and the last its CLR version. Each registry
 * helper builds its own string with a StringBuilder and shares no state with the others.
 * AddVersionInfo is the common line formatter and drops blank versions.
 */
namespace Foundation.Diagnostics.Gatherers
{
    using Common;
    using Common.Extensions;
    using Foundation.Diagnostics.Backup;
    using Microsoft.Win32;
    using System;
    using System.IO;
    using System.Runtime.InteropServices;
    using System.Text;
    using System.Threading;
    using System.Threading.Tasks;
    using System.IO.Abstractions;

    internal sealed class NetFrameworkGatherer : FileGathererBase
    {
        public NetFrameworkGatherer(IFileSystem fileSystem) : base(fileSystem)
        {

        }

        protected override string DiagnosticsResultFileName { get; } = "NetFramework.txt";

        protected override async Task<FileGathererEntry> CollectAsyncCore(IDiagnosticsBackup backup, CancellationToken token)
        {
            IFileInfo fileInfo = GenerateFileInfo(backup, DiagnosticsResultFileName);

            // Disposing the writer at the end of the using block flushes the buffered text and
            // closes the stream, so the file is complete before the entry pointing at it is
            // returned.
            using (var writer = new StreamWriter(fileInfo.CreateAsyncWrite(), Encoding.UTF8, 4096))
            {
                await writer.WriteLineAsync("===== .NET 4 Versions").ConfigureAwait(false);
                // GetNET4 and GetNET45 already end each line with AppendLine, so their output is
                // written without an added line break.
                await writer.WriteAsync(GetNET4()).ConfigureAwait(false);
                await writer.WriteAsync(GetNET45()).ConfigureAwait(false);
                await writer.WriteLineAsync().ConfigureAwait(false);

                await writer.WriteLineAsync("===== .NET Core Versions (old)").ConfigureAwait(false);
                await writer.WriteLineAsync(GetNETCoreOldHive()).ConfigureAwait(false);
                await writer.WriteLineAsync().ConfigureAwait(false);

                await writer.WriteLineAsync("===== .NET Core Versions (new)").ConfigureAwait(false);
                // This describes the runtime executing this process, not every installed runtime,
                // so this section always holds a single line.
                await writer.WriteLineAsync(RuntimeInformation.FrameworkDescription).ConfigureAwait(false);
                await writer.WriteLineAsync().ConfigureAwait(false);

                await writer.WriteLineAsync("===== CLR Version").ConfigureAwait(false);
                await writer.WriteLineAsync(Environment.Version.ToString()).ConfigureAwait(false);
            }

            return new FileGathererEntry(fileInfo, string.Empty);
        }

        /// <summary>
        /// Lists version keys under the NDP registry key, one line for each version that
        /// AddVersionInfo accepts. Only subkeys whose names start with "v" are read.
        /// </summary>
        private static string GetNET4()
        {
            StringBuilder sb = new StringBuilder();
            using (RegistryKey ndpKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\"))
            {
                string[] versions = ndpKey.GetSubKeyNames();

                foreach (string version in versions)
                {
                    if (version == "CDF" || !version.StartsWith("v"))
                    {
                        continue;
                    }
                    RegistryKey versionKey = ndpKey.OpenSubKey(version);
                    // The values default to empty, so missing entries fall into the checks below
                    // instead of failing on ToString.
                    string versionName = (string)versionKey.GetValue("Version", string.Empty);
                    string servicePack = versionKey.GetValue("SP", string.Empty).ToString();
                    string install = versionKey.GetValue("Install", string.Empty).ToString();
                    // A key with no Install value is listed by its version alone. One with Install
                    // "1" and a service pack is listed with " at " and the pack. Install "1" with
                    // no service pack is not listed at this level.
                    if (string.IsNullOrEmpty(install))
                    {
                        AddVersionInfo(sb, versionName);
                    }
                    else if (!string.IsNullOrEmpty(servicePack) && install == "1")
                    {
                        AddVersionInfo(sb, versionName, servicePack);
                    }

                    // A version key without its own Version value is treated as a container whose
                    // child keys carry the values, so each child goes through the same checks.
                    if (string.IsNullOrEmpty(versionName))
                    {
                        foreach (string subKeyName in versionKey.GetSubKeyNames())
                        {
                            RegistryKey subKey = null;
                            try
                            {
                                subKey = versionKey.OpenSubKey(subKeyName);
                                versionName = subKey.GetValue("Version", string.Empty).ToString();
                                if (!string.IsNullOrEmpty(versionName))
                                {
                                    // servicePack is refreshed only when the child has a Version,
                                    // so a child without one keeps the previous key's value;
                                    // AddVersionInfo then drops that line anyway because its
                                    // version is empty.
                                    servicePack = subKey.GetValue("SP", string.Empty).ToString();
                                }
                                install = subKey.GetValue("Install", string.Empty).ToString();
                                if (string.IsNullOrEmpty(install))
                                {
                                    AddVersionInfo(sb, versionName);
                                }
                                else
                                {
                                    if (!string.IsNullOrEmpty(servicePack) && install == "1")
                                    {
                                        AddVersionInfo(sb, versionName, servicePack);
                                    }
                                    else if (install == "1")
                                    {
                                        AddVersionInfo(sb, versionName);
                                    }
                                }
                            }
                            finally
                            {
                                // The child key is disposed in finally, so a throwing GetValue
                                // does not leave it open.
                                subKey?.Dispose();
                            }
                        }
                    }
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Reads the v4 Full key. A Release value is written as its raw number; otherwise an
        /// "install" value is mapped through CheckFor45PlusVersion, and the cast needs it stored as
        /// an integer. Nothing is written when the key or both values are missing.
        /// </summary>
        private static string GetNET45()
        {
            StringBuilder sb = new StringBuilder();
            using (RegistryKey ndpKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full\"))
            {
                if(ndpKey != null && ndpKey.GetValue("Release") != null)
                {
                    AddVersionInfo(sb, ndpKey.GetValue("Release").ToString());
                }
                else if (ndpKey != null && ndpKey.GetValue("install") != null)
                {
                    AddVersionInfo(sb, CheckFor45PlusVersion((int)ndpKey.GetValue("install")));
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Trims the version and skips it when blank, so empty registry values add no line. A
        /// non-empty third argument is appended after " at ", so ("4.0", "1") gives "4.0 at 1".
        /// </summary>
        private static void AddVersionInfo(StringBuilder sb, string version, string installPath = "")
        {
            version = version.Trim();
            if (string.IsNullOrEmpty(version))
            {
                return;
            }

            if (!string.IsNullOrEmpty(installPath))
            {
                installPath = " at " + installPath;
            }
            sb.AppendLine(version + installPath);
        }

        private static string GetNETCoreOldHive()
        {
            StringBuilder sb = new StringBuilder();
            // The 32-bit registry view is opened explicitly, so the same keys are read whether
            // this process is 32- or 64-bit. The method returns an empty string when the .NETCore
            // key is absent.
            using (RegistryKey baseRegistryKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
            using (RegistryKey netCoreKey = baseRegistryKey.OpenSubKey(@"SOFTWARE\Microsoft\.NETCore"))
            {
                if (netCoreKey == null)
                {
                    return sb.ToString();
                }

                foreach (string version in netCoreKey.GetSubKeyNames())
                {
                    // Only subkey names containing "v" are listed, each followed by its own child
                    // key names indented with " - ".
                    if (version.Contains("v"))
                    {
                        using (RegistryKey versionKeys = netCoreKey.OpenSubKey(version))
                        {
                            sb.AppendLine(version);
                            foreach (string versionKey in versionKeys.GetSubKeyNames())
                            {
                                using (RegistryKey distributions = versionKeys.OpenSubKey(versionKey))
                                {
                                    sb.AppendLine(" - " + versionKey);
                                }
                            }
                        }
                    }
                }

                return sb.ToString();
            }
        }

        // Taken from https://learn.microsoft.com/en-us/dotnet/framework/migration-guide/how-to-determine-which-versions-are-installed
        internal static string CheckFor45PlusVersion(int releaseKey)
        {
            // Thresholds are checked from highest to lowest, so the first match is the newest
            // version the key reaches. For example, 461808 returns "4.7.2" and 461807 falls
            // through to "4.7.1". Values below 378389 return empty, which AddVersionInfo then
            // skips.
            if (releaseKey >= 533325)
            {
                return "4.8.1 or later";
            }

            if (releaseKey >= 528040)
            {
                return "4.8";
            }

            if (releaseKey >= 461808)
            {
                return "4.7.2";
            }

            if (releaseKey >= 461308)
            {
                return "4.7.1";
            }

            if (releaseKey >= 460798)
            {
                return "4.7";
            }

            if (releaseKey >= 394802)
            {
                return "4.6.2";
            }

            if (releaseKey >= 394254)
            {
                return "4.6.1";
            }

            if (releaseKey >= 393295)
            {
                return "4.6";
            }

            if (releaseKey >= 379893)
            {
                return "4.5.2";
            }

            if (releaseKey >= 378675)
            {
                return "4.5.1";
            }

            if (releaseKey >= 378389)
            {
                return "4.5";
            }

            return string.Empty;
        }
    }
}
