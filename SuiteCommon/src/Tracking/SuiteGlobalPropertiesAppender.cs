/*
 * Writes fixed tracking global properties when the container initializes: device hash, OS version
 * and OS name, then an "isLogged" flag read from the user data container. Each value is read once
 * in Initialize and is not updated later by this class.
 */
using Foundation.Annotations;
using Foundation.Common.Data.Persistence;
using Foundation.Composition;
using Foundation.Sdk;
using Foundation.Tracking.Distribution.Events;

namespace Suite.Common.Tracking
{
    public class SuiteGlobalPropertiesAppender : IContainerScopeService
    {
        private readonly IProductInstance product;
        private readonly IGlobalPropertyAppender globalPropertyAppender;
        private readonly EnvironmentInfo.IEnvironmentInfoProvider environmentInfoProvider;
        private readonly IDataContainerCatalog dataContainerCatalog;

        public SuiteGlobalPropertiesAppender(
            IProductInstance product,
            IGlobalPropertyAppender globalPropertyAppender,
            EnvironmentInfo.IEnvironmentInfoProvider environmentInfoProvider,
            IDataContainerCatalog dataContainerCatalog)
        {
            Check.NotNull(product, nameof(product));
            Check.NotNull(globalPropertyAppender, nameof(globalPropertyAppender));
            Check.NotNull(environmentInfoProvider, nameof(environmentInfoProvider));
            Check.NotNull(environmentInfoProvider, nameof(environmentInfoProvider));

            this.product = product;
            this.globalPropertyAppender = globalPropertyAppender;
            this.environmentInfoProvider = environmentInfoProvider;
            this.dataContainerCatalog = dataContainerCatalog;
        }

        public void Initialize()
        {
            // The device hash is read at initialization time, so the property holds the value from
            // that moment.
            globalPropertyAppender.AddGlobalProperty("deviceId", product.DeviceHash.Value);
            globalPropertyAppender.AddGlobalProperty("os_version", environmentInfoProvider.OsVersion);
            globalPropertyAppender.AddGlobalProperty("os", environmentInfoProvider.Os);
            // The login flag is written after the device and OS properties within the same
            // Initialize call.
            OnIdentificationChanged();
        }

        /// <summary>
        /// Runs only from Initialize in this class, so the flag reflects what is stored at that
        /// time.
        /// </summary>
        private void OnIdentificationChanged()
        {
            // A stored true gives "true", and a stored false or a missing "hasLogged" entry gives
            // "false", so the property is always set.
            if (dataContainerCatalog.UserDataContainer.TryRead("hasLogged", out bool logged))
                globalPropertyAppender.AddGlobalProperty("isLogged", logged ? "true" : "false");
            else
                globalPropertyAppender.AddGlobalProperty("isLogged", "false");
        }
    }
}
