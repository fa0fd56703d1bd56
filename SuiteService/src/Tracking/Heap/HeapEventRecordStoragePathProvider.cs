/*
 * Builds the full path of last_tracker_events.json inside a Tracking folder under the catalog's
 * common writable data root once, and returns that fixed path from a read-only property.
 */
using App.Common.Sdk.Tracking.Heap;
using Foundation.Annotations;
using Foundation.Sdk;
using System;
using System.IO;

namespace Suite.Service.Tracking.Heap
{
    internal class HeapEventRecordStoragePathProvider
        : IHeapEventRecordStoragePathProvider
    {
        readonly String FFilePath;

        public HeapEventRecordStoragePathProvider([NotNull] IPathCatalog pathCatalog)
        {
            Check.NotNull(pathCatalog, nameof(pathCatalog));

            String folderName = "Tracking";
            String fileName = ("last_tracker_events.json");

            // Path.Combine only joins the three parts with separators and never touches the disk,
            // so the folder and file need not exist yet.
            FFilePath = Path.Combine(pathCatalog.WriteRootCommonDataPath, folderName, fileName);
        }

        public String FilePath
        {
            get { return FFilePath; }
        }
    }
}
