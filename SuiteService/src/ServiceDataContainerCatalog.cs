using System;
using System.Globalization;

using Foundation.Annotations;
using Foundation.Common.Data.Persistence.Registry;
using Foundation.Common.Data.Persistence;
using Foundation.Sdk;

namespace Suite.Service
{
    internal sealed class ServiceDataContainerCatalog : IDataContainerCatalog, IDisposable
    {
        private readonly IRegistryDataContainer m_dataContainer;

        public ServiceDataContainerCatalog(IRegistryDataContainerFactory registryDataContainerFactory, IStaticProductInfo productInfo)
        {
            Check.NotNull(registryDataContainerFactory, nameof(registryDataContainerFactory));
            Check.NotNull(productInfo, nameof(productInfo));

            // Container name is the product's canonical name plus ".Service", in the machine's
            // software key (the factory's "Hive:SubKey" form), formatted invariantly so the name
            // does not vary with culture.
            string dataContainerName = string.Format(CultureInfo.InvariantCulture, @"LocalMachine:Software\{0}.Service", productInfo.PrimaryCanonicalName);
            m_dataContainer = registryDataContainerFactory.Open(dataContainerName);
        }

        /// <summary>
        /// User and system data share one registry container, so writes through either property go
        /// to the same place.
        /// </summary>
        public IDataContainer UserDataContainer => m_dataContainer;
        public IDataContainer SystemDataContainer => m_dataContainer;

        /// <summary>
        /// Releases the container opened in the constructor; the catalog owns it.
        /// </summary>
        public void Dispose()
        {
            ((IDisposable)m_dataContainer).Dispose();
        }
    }
}
