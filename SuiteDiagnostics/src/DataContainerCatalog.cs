namespace Suite.Diagnostics
{
	using System;
	using System.Globalization;
	using Foundation.Annotations;
	using Foundation.Common.Data.Persistence;
	using Foundation.Common.Data.Persistence.Registry;
	using Foundation.Sdk;

	/// <summary>
	/// A catalog of data containers used by the product, see <see cref="IDataContainerCatalog" />s for more info.
	/// </summary>
	internal sealed class DataContainerCatalog : IDataContainerCatalog, IDisposable
	{
		readonly IRegistryDataContainer dataContainer;

		/// <summary>
		/// Initializes a new instance of the <see cref="DataContainerCatalog" /> class.
		/// </summary>
		/// <param name="registryDataContainerFactory">The registry data container factory.</param>
		/// <param name="productInfo">The product information.</param>
		/// <param name="callerIdentity">Caller identity.</param>
		public DataContainerCatalog(IRegistryDataContainerFactory registryDataContainerFactory, IStaticProductInfo productInfo, ICallerIdentity callerIdentity)
		{
			Check.NotNull(registryDataContainerFactory, nameof(registryDataContainerFactory));
			Check.NotNull(productInfo, nameof(productInfo));
			Check.NotNull(callerIdentity, nameof(callerIdentity));

			// The product's machine-wide key, the one the client reads as its system data, so a
			// canonical name "Product" gives "LocalMachine:Software\Product".
			var dataStoreCanonicalName = string.Format(CultureInfo.InvariantCulture, @"LocalMachine:Software\{0}", productInfo.PrimaryCanonicalName);
			// The second argument is true only for callers who are not administrators.
			this.dataContainer = registryDataContainerFactory.Open(dataStoreCanonicalName, !callerIdentity.IsAdmin);
		}

		/// <inheritdoc />
		public IDataContainer UserDataContainer
		{
			get { return this.dataContainer; }
		}

		/// <inheritdoc />
		public IDataContainer SystemDataContainer
		{
			// Returns the same container as UserDataContainer, so user data and system data share
			// one store.
			get { return this.dataContainer; }
		}

		/// <inheritdoc />
		public void Dispose()
		{
			// Disposes the single shared container, so neither property's value can be used
			// afterwards.
			this.dataContainer.Dispose();
		}
	}
}
