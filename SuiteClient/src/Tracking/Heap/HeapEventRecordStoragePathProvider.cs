/*
 * Computes, once at construction, the path of the compressed file for captured Heap event records,
 * inside a HeapTracking subfolder of the application's local data folder.
 */
using System.IO;
using App.Common.Sdk.Tracking.Heap;
using Foundation.Sdk;
using Foundation.Annotations;

namespace Suite.Client.Tracking.Heap
{
    internal class HeapEventRecordStoragePathProvider : IHeapEventRecordStoragePathProvider
    {
        private readonly string _filePath;

        public HeapEventRecordStoragePathProvider (IPathCatalog pathCatalog)
        {
            Check.NotNull (pathCatalog, nameof (pathCatalog));

            // Path.Combine only joins the three parts; it does not create the folder or the file.
            _filePath = Path.Combine (
                pathCatalog.ApplicationLocalDataPath,
                "HeapTracking",
                "HeapEventsCaptured.gz");
        }

        public string FilePath => _filePath;
    }
}
