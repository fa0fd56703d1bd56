using System.IO;
using App.Common.Sdk.Tracking.Gpr;
using Foundation.Annotations;
using Foundation.Composition;
using Foundation.Sdk;
using System.ComponentModel.Composition;

namespace Suite.Service.Tracking.Gpr
{
    /// <summary>
    /// Provides a valid path for GPR event record storage.
    /// </summary>
    [Export(typeof(IGprEventRecordStoragePathProvider))]
    internal class GprEventRecordStoragePathProvider : IGprEventRecordStoragePathProvider
    {
        /// <summary>
        /// Computed once in the constructor, so every caller gets the same path for the lifetime of
        /// this instance.
        /// </summary>
        private readonly string _filePath;

        /// <summary>
        /// Provides a valid path for GPR event record storage.
        /// </summary>
        [ImportingConstructor]
        public GprEventRecordStoragePathProvider(IPathCatalog pathCatalog)
        {
            Check.NotNull(pathCatalog, nameof(pathCatalog));

            // The path sits under the common data root in a "Suite" folder; nothing here checks
            // that the folder exists.
            _filePath = Path.Combine(pathCatalog.WriteRootCommonDataPath, @"Suite", @"Gpr.log");
        }

        /// <inheritdoc />
        public string FilePath => _filePath;
    }
}
