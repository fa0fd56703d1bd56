using System.IO;
using Foundation.Annotations;
using Foundation.Sdk;
using Suite.Common.AuraPlatform.Events;

namespace Suite.Client.Tracking.AuraPlatform
{
    /// <summary>
    /// Implementation of the <see cref="IPlatformEventRecordStoragePathProvider"/> interface resolving
    /// the file path for stored platform event records inside the application local data directory.
    /// </summary>
    internal class PlatformEventRecordStoragePathProvider : IPlatformEventRecordStoragePathProvider
    {
        /// <summary>
        /// The path is resolved once at construction, so later changes to the catalog's local data
        /// path are not reflected.
        /// </summary>
        private readonly string _filePath;

        /// <summary>
        /// Initializes a new instance of the <see cref="PlatformEventRecordStoragePathProvider"/> class.
        /// </summary>
        /// <param name="pathCatalog">The path catalog used to resolve paths to used directories.</param>
        public PlatformEventRecordStoragePathProvider(IPathCatalog pathCatalog)
        {
            Check.NotNull(pathCatalog, nameof(pathCatalog));
            // The result is a file named "events" inside a "store.suite" folder under the local
            // data directory; the provider does not create either.
            _filePath = Path.Combine(pathCatalog.ApplicationLocalDataPath, "store.suite", "events");
        }

        /// <inheritdoc />
        public string FilePath => _filePath;
    }
}
