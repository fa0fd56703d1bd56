/*
 * Stores activity records through StorageBase, giving it the two settings it asks for: encryption
 * on, and a file named activity.dat in the AV common data folder from the locations provider.
 */
using System.IO.Abstractions;
using Foundation.Annotations;
using Foundation.FileSystem.Storage;
using Microsoft.Extensions.Logging;
using Suite.Common.Av.Activity;

namespace Suite.Service.Av.Activity
{
    internal class ActivityStorage : StorageBase<ActivityItem>, IActivityStorage
    {
        private readonly global::Calvotor.Common.Config.ILocationsProvider _locationsProvider;

        public ActivityStorage(ILogger<ActivityStorage> logger, global::Calvotor.Common.Config.ILocationsProvider locationsProvider, IFileSystem fileSystem)
            : base(logger, fileSystem)
        {
            Check.NotNull(locationsProvider, nameof(locationsProvider));
            
            _locationsProvider = locationsProvider;
        }

        protected override bool Encrypted => true;

        /// <summary>
        /// The path is rebuilt from the provider on each read, so it follows any change to
        /// AvCommonDataPath.
        /// </summary>
        protected override string FilePath => System.IO.Path.Combine(_locationsProvider.AvCommonDataPath, "activity.dat");
    }
}
