/*
 * Computes, once at construction, the path of the compressed file for captured Gpr event records,
 * inside a GprTracking subfolder of the application's local data folder.
 */
using System.IO;
using App.Common.Sdk.Tracking.Gpr;
using Foundation.Sdk;
using Foundation.Annotations;

namespace Suite.Client.Tracking.Gpr
{
    internal class GprEventRecordStoragePathProvider : IGprEventRecordStoragePathProvider
    {
        private readonly string _filePath;

        public GprEventRecordStoragePathProvider (IPathCatalog pathCatalog)
        {
            Check.NotNull (pathCatalog, nameof (pathCatalog));

            // Path.Combine only joins the three parts; it does not create the folder or the file.
            _filePath = Path.Combine (
                pathCatalog.ApplicationLocalDataPath,
                "GprTracking",
                "GraphqlEventsCaptured.gz");
        }

        public string FilePath => _filePath;
    }
}
