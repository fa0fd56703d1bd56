using Foundation.Annotations;
using Foundation.Common;
using Foundation.Common.Data;
using Foundation.Sdk;
using Foundation.Tracking.Heap.Abstraction;

namespace Suite.Common.Tracking
{
    /// <summary>
    /// Chooses which analytics application receives events.
    /// </summary>
    internal sealed class HeapApplicationIdProvider : IHeapApplicationIdProvider
    {
        private readonly IProductInstance productInstance;
        private readonly IValueProvider<Bool> useProductionAppIdProvider;

        public HeapApplicationIdProvider(IProductInstance productInstance, IValueProviderCatalog valueProviderCatalog)
        {
            Check.NotNull(productInstance, nameof(productInstance));
            Check.NotNull(valueProviderCatalog, nameof(valueProviderCatalog));

            this.productInstance = productInstance;
            // Lets configuration send test builds to the production app id.
            this.useProductionAppIdProvider = valueProviderCatalog.Get<Bool>("UseProductionHeapAppId");
        }

        public string GetAppId()
        {
            // Non-test builds always use the production id; otherwise it depends on the configured
            // flag.
            return !productInstance.IsTestBuild || (bool)useProductionAppIdProvider.Value
                ? "<production-heap-app-id>"
                : "<development-heap-app-id>";
        }
    }
}
