/*
 * Maps Hydra's external-process settings onto paths from the path catalog. The two tools
 * directories are the installation path joined with "Tools32" or "Tools64". The isolated storage
 * directory for a key is the key joined under WriteRootCommonDataPath. Every value is computed
 * again on each call from the catalog's current paths.
 */
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using Foundation.Annotations;
using Foundation.Sdk;
using NLog;

namespace Foundation.Vpn.Hydra
{
    /// <summary>
    /// Default implementation of <see cref="IExtProcConfiguration" />
    /// </summary>
    [SuppressMessage("Globalization", "CA1303:Do not pass literals as localized parameters", Justification = "Logging shouldn't be localized")]
    internal sealed class ExtProcConfiguration : IExtProcConfiguration
    {
        #region Fields

        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();
        private readonly IPathCatalog _pathCatalog;

        #endregion Fields

        #region Constructors

        public ExtProcConfiguration(IPathCatalog pathCatalog)
        {
            _pathCatalog = Check.NotNull(pathCatalog, nameof(pathCatalog));
        }

        #endregion Constructors

        #region Properties

        public string Tools32Directory => Path.Combine(_pathCatalog.ApplicationInstallationPath, "Tools32");

        public string Tools64Directory => Path.Combine(_pathCatalog.ApplicationInstallationPath, "Tools64");

        #endregion Properties

        #region Methods

        /// <summary>
        /// Only builds and logs the path; this method creates nothing on disk. Because Path.Combine
        /// is used, an absolute key replaces the root: a key like "C:\x" returns "C:\x" unchanged.
        /// </summary>
        public string GetOrCreateIsolatedStorageDirectory(string key)
        {
            // A null key is rejected here. An empty key passes the check and yields
            // WriteRootCommonDataPath itself.
            Check.NotNull(key, nameof(key));

            Logger.Trace(CultureInfo.InvariantCulture, message: "{0}: Returned directory for {1} '{2}' in {3} '{4}'", nameof(GetOrCreateIsolatedStorageDirectory), nameof(key), key, nameof(_pathCatalog.WriteRootCommonDataPath), _pathCatalog.WriteRootCommonDataPath);

            return Path.Combine(_pathCatalog.WriteRootCommonDataPath, key);
        }

        #endregion Methods
    }
}
