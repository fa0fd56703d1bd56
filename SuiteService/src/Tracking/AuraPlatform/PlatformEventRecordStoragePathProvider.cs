using System.IO;
using Foundation.Annotations;
using Foundation.Composition;
using Foundation.Sdk;
using Suite.Common.AuraPlatform.Events;
using System.ComponentModel.Composition;

namespace Suite.Service.Tracking.AuraPlatform
{
    /// <summary>
    /// Provides a valid path for platform event record storage.
    /// </summary>
    [Export(typeof(IPlatformEventRecordStoragePathProvider))]
    internal class PlatformEventRecordStoragePathProvider : IPlatformEventRecordStoragePathProvider
    {
        /// <summary>
        /// Computed once in the constructor, so every caller gets the same path for the lifetime of
        /// this instance.
        /// </summary>
        private readonly string _filePath;

        /// <summary>
        /// Provides a valid path for platform event record storage.
        /// </summary>
        [ImportingConstructor]
        public PlatformEventRecordStoragePathProvider(IPathCatalog pathCatalog)
        {
            Check.NotNull(pathCatalog, nameof(pathCatalog));

            // Same "Suite" folder as the GPR log, with a different file name, so the two event
            // logs never share a file.
            _filePath = Path.Combine(pathCatalog.WriteRootCommonDataPath, @"Suite", @"AuraPlatform.log");
        }

        /// <inheritdoc />
        public string FilePath => _filePath;
    }
}
