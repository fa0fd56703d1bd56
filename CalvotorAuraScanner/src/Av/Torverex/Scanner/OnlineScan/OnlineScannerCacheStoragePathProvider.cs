/*
 * Builds the storage file path once in the constructor by joining AvCommonDataPath from the
 * locations provider with the fixed name OnlineScannerCache.json. FilePath returns that same
 * string on every call.
 */
using System.IO;
using Calvotor.Common.Config;
using Foundation.Annotations;
using Foundation.Common.Data;

namespace Calvotor.Aura.Scanner.OnlineScan
{
    /// <summary>
    ///     <see cref="IOnlineScannerCacheStoragePathProvider" />
    /// </summary>
    internal class OnlineScannerCacheStoragePathProvider : IOnlineScannerCacheStoragePathProvider
    {
        private readonly string _filePath;

        public OnlineScannerCacheStoragePathProvider(IValueProviderCatalog valueProviderCatalog,
            ILocationsProvider locationsProvider)
        {
            Check.NotNull(valueProviderCatalog, nameof(valueProviderCatalog));
            Check.NotNull(locationsProvider, nameof(locationsProvider));

            _filePath = Path.Combine(locationsProvider.AvCommonDataPath, "OnlineScannerCache.json");
        }

        public string FilePath => _filePath;
    }
}
