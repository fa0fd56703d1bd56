using System;
using System.Globalization;
using Foundation.Annotations;
using Foundation.Common.Data.Persistence;
using Foundation.Common.Data.Persistence.Registry;
using Foundation.Sdk;

namespace Suite.Client
{
    /// <summary>
    /// The client's data containers: the user's own settings under the current user's key, and the
    /// machine-wide product data (written by the service and the installer) read-only.
    /// </summary>
    internal sealed class ClientDataContainerCatalog : IDataContainerCatalog, IDisposable
    {
        private readonly IRegistryDataContainer _userDataContainer;
        private readonly IRegistryDataContainer _systemDataContainer;

        public ClientDataContainerCatalog(IRegistryDataContainerFactory registryDataContainerFactory, IStaticProductInfo productInfo)
        {
            Check.NotNull(registryDataContainerFactory, nameof(registryDataContainerFactory));
            Check.NotNull(productInfo, nameof(productInfo));

            _userDataContainer = registryDataContainerFactory.Open(string.Format(CultureInfo.InvariantCulture, @"CurrentUser:Software\{0}", productInfo.PrimaryCanonicalName));
            // A machine without the product's key yet gives an empty container rather than a failure.
            _systemDataContainer = registryDataContainerFactory.SafeOpen(string.Format(CultureInfo.InvariantCulture, @"LocalMachine:Software\{0}", productInfo.PrimaryCanonicalName), true);
        }

        public IDataContainer UserDataContainer => _userDataContainer;

        public IDataContainer SystemDataContainer => _systemDataContainer;

        public void Dispose()
        {
            ((IDisposable)_userDataContainer).Dispose();
            ((IDisposable)_systemDataContainer).Dispose();
        }
    }
}
