/*
 * Builds the folder paths that diagnostics collection searches, on top of an inner path catalog
 * whose four base paths it forwards unchanged. Machine-wide paths come from the Windows folder and
 * the inner catalog's common data path. Per-user paths are looked up by SID through the user path
 * catalog. SIDs from every provider are deduplicated before the per-user dictionaries are built.
 */
using System;
using System.Collections.Generic;
using System.IO.Abstractions;
using System.Linq;

using Foundation.Annotations;
using Foundation.Common.Users;
using Foundation.Sdk;

using Microsoft.Extensions.Logging;

namespace Foundation.Diagnostics
{
    internal sealed class DiagnosticsPathCatalog : IDiagnosticsPathCatalog, IPathCatalog
    {
        private readonly ILogger logger;
        /// <summary>
        /// Inner catalog: its base paths are exposed as-is, and its common data path roots the
        /// shared app-logs folders.
        /// </summary>
        private readonly IPathCatalog pathCatalog;
        private readonly IPath path;
        private readonly IStaticProductInfo staticProductInfo;
        private readonly IUserPathCatalog userPathCatalog;
        private readonly IEnumerable<IUserSidProvider> userSidProviders;

        /// <summary>
        /// Resolved once when the type is first used, for the account running this process rather
        /// than for any enumerated user.
        /// </summary>
        private static readonly string LocalApplicationDataPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
        private static readonly string WindowsDirectoryPath = Environment.GetFolderPath(Environment.SpecialFolder.Windows);

        public DiagnosticsPathCatalog(ILogger<DiagnosticsPathCatalog> logger,
                                        IPathCatalog pathCatalog,
                                        IFileSystem fileSystem,
                                        IStaticProductInfo staticProductInfo,
                                        IUserPathCatalog userPathCatalog,
                                        IEnumerable<IUserSidProvider> userSidProviders)
        {
            Check.NotNull(logger, nameof(logger));
            Check.NotNull(pathCatalog, nameof(pathCatalog));
            Check.NotNull(fileSystem, nameof(fileSystem));
            Check.NotNull(staticProductInfo, nameof(staticProductInfo));
            Check.NotNull(userPathCatalog, nameof(userPathCatalog));
            Check.NotNull(userSidProviders, nameof(userSidProviders));

            this.logger = logger;
            this.pathCatalog = pathCatalog;
            // Only the path helper is kept, so every result is a computed string whose folder may
            // not exist.
            this.path = fileSystem.Path;
            this.staticProductInfo = staticProductInfo;
            this.userPathCatalog = userPathCatalog;
            this.userSidProviders = userSidProviders;
        }

        public string ApplicationCommonDataPath => this.pathCatalog.ApplicationCommonDataPath;
        public string ApplicationLocalDataPath => this.pathCatalog.ApplicationLocalDataPath;
        public string WriteRootCommonDataPath => this.pathCatalog.WriteRootCommonDataPath;
        public string ApplicationInstallationPath => this.pathCatalog.ApplicationInstallationPath;

        public IEnumerable<string> EnumerateCommonTempPaths()
        {
            // With a Windows folder of C:\Windows these give C:\Windows\Logs and C:\Windows\Temp.
            yield return this.path.Combine(WindowsDirectoryPath, "Logs");
            yield return this.path.Combine(WindowsDirectoryPath, "Temp");
        }

        public IEnumerable<string> EnumerateCommonAppLogsPaths()
        {
            // Both paths sit under the common data path, in its Logs and Temp subfolders, and end
            // in the shared log folder name.
            yield return this.path.Combine(this.pathCatalog.ApplicationCommonDataPath, "Logs", Constants.Logs.FolderName);
            yield return this.path.Combine(this.pathCatalog.ApplicationCommonDataPath, "Temp", Constants.Logs.FolderName);
        }

        public IReadOnlyDictionary<string, IEnumerable<string>> EnumerateAllUsersTempPaths()
        {
            // The SIDs are already distinct, so Add never meets a repeated key. Each value is a
            // lazy sequence, so the user catalog is queried only when the caller enumerates it.
            var userSids = this.GetAllUserSids();
            var dictionary = new Dictionary<string, IEnumerable<string>>();
            foreach (var userSid in userSids)
                dictionary.Add(userSid, this.EnumerateUserTempPaths(userSid));
            return dictionary;
        }

        public IReadOnlyDictionary<string, IEnumerable<string>> EnumerateAllUsersAppLogsPaths()
        {
            var userSids = this.GetAllUserSids();
            var dictionary = new Dictionary<string, IEnumerable<string>>();
            // Unlike the temp variant, these lazy per-user sequences are enumerated just below to
            // build the lookup set.
            foreach (var userSid in userSids)
                dictionary.Add(userSid, this.EnumerateUserAppLogsPaths(userSid));

            // Add the current account's AppLogs path unless one of the users already lists it
            var publicAppLogsPaths = dictionary.Values
                                                .SelectMany(x => x)
                                                .ToHashSet(StringComparer.OrdinalIgnoreCase);

            // Same layout that EnumerateUserAppLogsPaths produces, but rooted at the process
            // account's local application data folder.
            var allUsersAppLogsPath = this.path.Combine(LocalApplicationDataPath,
                                                        this.staticProductInfo.PrimaryCanonicalName,
                                                        Constants.Logs.FolderName);

            if (!publicAppLogsPaths.Contains(allUsersAppLogsPath))
            {
                // The key is a fixed label rather than a SID, and its value holds exactly one
                // path.
                dictionary.Add("All Users", new[] { allUsersAppLogsPath });
            }

            return dictionary;
        }

        public IEnumerable<string> EnumerateUserTempPaths(string sid)
        {
            // A failed lookup yields an empty sequence, so the SID still gets a dictionary entry
            // with no paths.
            if (this.userPathCatalog.TryGetTempPath(sid, out var path))
            {
                yield return path;
            }
        }

        public IEnumerable<string> EnumerateUserAppLogsPaths(string sid)
        {
            if (this.userPathCatalog.TryGetAppLocalDataPath(sid, out var path))
            {
                yield return this.path.Combine(path,
                                                this.staticProductInfo.PrimaryCanonicalName,
                                                Constants.Logs.FolderName);
            }
        }

        /// <summary>
        /// Concatenates each provider's SIDs in provider order. Distinct then drops exact repeats
        /// using ordinal, case-sensitive string equality.
        /// </summary>
        private IEnumerable<string> GetAllUserSids()
        {
            List<string> list = new();
            foreach (var userSidProvider in userSidProviders)
            {
                var userSids = userSidProvider.GetUserSids();
                // Checking the level first skips building the joined SID string when debug logging
                // is off.
                if (this.logger.IsEnabled(LogLevel.Debug))
                    this.logger.LogDebug("{Providername}: {UserSids}", userSidProvider.GetType().Name, string.Join(", ", userSids));
                list.AddRange(userSids);
            }
            return list.Distinct();
        }
    }
}
