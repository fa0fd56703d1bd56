/*
 * Resolves where the tool executable and its isolated storage directory live, using the
 * directories from IExtProcConfiguration. On a 64-bit OS the 64-bit tools directory is preferred
 * and the 32-bit one is the fallback, and a warning naming the reason is logged for each fallback.
 */
using Foundation.Annotations;
using Foundation.FileSystemSecurity;
using NLog;
using System;
using System.Globalization;
using System.IO;

namespace Foundation.Vpn.Hydra
{
    internal sealed class HydraExecutablePathProvider
    {
        private readonly IExtProcConfiguration extProcConfiguration;

        public HydraExecutablePathProvider(IExtProcConfiguration extProcConfiguration)
        {
            Check.NotNull(extProcConfiguration, nameof(extProcConfiguration));

            this.extProcConfiguration = extProcConfiguration;
        }

        public string GetExecutablePath()
        {
            // The 32-bit path returned at the end is not checked for existence. A 32-bit OS, or
            // any failed 64-bit check, always yields that path.
            if (Environment.Is64BitOperatingSystem)
            {
                if (Directory.Exists(extProcConfiguration.Tools64Directory))
                {
                    string executablePath = Path.Combine(extProcConfiguration.Tools64Directory, "SoftEther.exe");

                    if (File.Exists(executablePath))
                    {
                        return executablePath;
                    }

                    Logger.Warn(CultureInfo.InvariantCulture, "Auto selection of execution path, Tools64Directory {0} does not contain {1}. Trying Tools32Directory.", extProcConfiguration.Tools64Directory, "SoftEther.exe");
                }
                else
                {
                    Logger.Warn(CultureInfo.InvariantCulture, "Auto selection of execution path, Tools64Directory {0} is not available. Trying Tools32Directory.", extProcConfiguration.Tools64Directory);
                }
            }

            return Path.Combine(extProcConfiguration.Tools32Directory, "SoftEther.exe");
        }

        public string BuildIsolatedStoragePath()
        {
            Logger.Trace("Align the current user access for the isolated storage path: {0}, {1}, {2}.", nameof(HydraExecutablePathProvider), nameof(BuildIsolatedStoragePath), "Isolated Storage");

            string isolatedStoragePath = extProcConfiguration.GetOrCreateIsolatedStorageDirectory("Isolated Storage");
            var directoryInfo = new DirectoryInfo(isolatedStoragePath);

            // Only a directory that already existed gets its access rights aligned to the current
            // user; a directory created below keeps its default rights.
            if (directoryInfo.Exists)
            {
                directoryInfo.EnsureCurrentUserFullAccessRights();
                return isolatedStoragePath;
            }

            directoryInfo.Create();
            return isolatedStoragePath;
        }

        /// <summary>
        /// This static field is initialized with the type, so it is ready for the instance methods
        /// above even though it is declared last.
        /// </summary>
        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();
    }
}
