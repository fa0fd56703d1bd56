/*
 * Stores platform event records in a file. The storage logic lives in EventRecordStorageBase,
 * which receives the logger and the file system, and this class supplies only the file path, taken
 * from the path provider.
 */
using System.IO.Abstractions;

using Foundation.Annotations;
using Foundation.Tracking.AuraPlatform.Abstraction;
using Foundation.Tracking.Abstraction;

using Microsoft.Extensions.Logging;

namespace Suite.Common.AuraPlatform.Events
{
    internal sealed class PlatformEventRecordStorage : EventRecordStorageBase, IPlatformEventRecordStorage
    {
        private readonly IPlatformEventRecordStoragePathProvider _pathProvider;

        public PlatformEventRecordStorage(ILogger<PlatformEventRecordStorage> logger, IFileSystem fileSystem, IPlatformEventRecordStoragePathProvider pathProvider) : base(logger, fileSystem)
        {
            Check.NotNull(pathProvider, nameof(pathProvider));

            _pathProvider = pathProvider;
        }

        /// <summary>
        /// The path is requested from the provider on each read rather than stored, so it is not
        /// fixed at construction.
        /// </summary>
        protected override string FilePath => _pathProvider.FilePath;
    }
}
