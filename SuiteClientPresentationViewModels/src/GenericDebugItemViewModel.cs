/*
 * Exposes two read-only debug values: the product instance's device hash, and the string form of
 * the auth token. The token comes from a value provider looked up in the catalog under the
 * "AuthToken" key.
 */
using Foundation.Annotations;
using Foundation.Auth;
using Foundation.Common.Data;
using Foundation.Sdk;
using Foundation.Sdk.Presentation.ViewModels;
using Suite.Client.Presentation.ViewModels;

namespace Suite.Client.Presentation.ViewModels
{
    internal sealed class GenericDebugItemViewModel : ViewModel, IGenericDebugItemViewModel
    {
        private readonly IProductInstance _productInstance;
        private readonly IValueProvider<IAuthToken> _authTokenValueProvider;

        public GenericDebugItemViewModel(IProductInstance productInstance, IValueProviderCatalog valueProviderCatalog)
        {
            Check.NotNull(productInstance, nameof(productInstance));
            Check.NotNull(valueProviderCatalog, nameof(valueProviderCatalog));

            _productInstance = productInstance;
            // Looked up once, at construction. AccessToken reads the provider's Value on every
            // get, so it shows the token current at that moment.
            _authTokenValueProvider = valueProviderCatalog.Get<IAuthToken>("AuthToken");
        }

        public string DeviceHash => _productInstance.DeviceHash.Value;

        public string AccessToken => _authTokenValueProvider.Value.ToString();
    }
}
