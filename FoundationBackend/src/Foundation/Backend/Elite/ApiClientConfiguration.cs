using System;
using System.Globalization;
using System.Linq;
using Foundation.Annotations;
using Foundation.Backend.Antiblocking;
using Foundation.Common.Data;
using Foundation.Sdk;
using Foundation.UnifiedApi;

namespace Foundation.Backend.Elite
{
    /// <summary>
    /// The account backend's endpoint, cycling through its domains: the one set under
    /// EndpointValueId first, then the built-in direct and bypass domains.
    /// </summary>
    internal sealed class ApiClientConfiguration : IApiClientConfigurationInternal, IDomainCycler, IDisposable
    {
        /// <summary>Name of the setting that holds the account backend's address.</summary>
        public const string EndpointValueId = "UnifiedApi.Endpoint";

        private readonly CyclingValueProvider<Uri> endpoint;
        private readonly IProductInstance productInstance;
        private readonly IApiClientAuthorizationTokenCache authorizationTokenCache;

        public ApiClientConfiguration([NotNull] IValueProviderCatalog valueProviderCatalog, [NotNull] IProductInstance productInstance, [NotNull] IApiClientAuthorizationTokenCache authorizationTokenCache)
        {
            Check.NotNull(valueProviderCatalog, nameof(valueProviderCatalog));
            this.productInstance = Check.NotNull(productInstance, nameof(productInstance));
            this.authorizationTokenCache = Check.NotNull(authorizationTokenCache, nameof(authorizationTokenCache));

            // Order is configured, then direct, then bypass. Nulls are dropped and duplicates keep
            // their first place. Example: configured B with direct [A, B] and bypass [C] gives [B,
            // A, C]. If every source is null or empty, the array is empty.
            var configured = valueProviderCatalog.TryGet<Uri>(EndpointValueId, out var provider) ? provider.Value : null;
            var domains = new[] { configured }
                .Concat(ApiClient.DefaultDirectEndpoints)
                .Concat(ApiClient.DefaultBypassEndpoints)
                .Where(uri => uri != null)
                .Distinct()
                .ToArray();

            endpoint = new CyclingValueProvider<Uri>(domains);
        }

        public IValueProvider<Uri> Endpoint => endpoint;

        public IValueProvider<string> AuthorizationToken => authorizationTokenCache.AuthorizationToken;

        public IDomainCycler DomainCycler => this;

        /// <summary>
        /// Same as CreateMetadata; a new object on every call.
        /// </summary>
        public ClientMetadata GetClientMetadata() => CreateMetadata();

        public ClientMetadata CreateMetadata()
        {
            // Version, device hash and UI language are read at the moment of the call. The token
            // goes in as the shared valuable, so later changes to it reach the metadata.
            return new ClientMetadata(productInstance.Version, productInstance.DeviceHash?.Value, CultureInfo.CurrentUICulture.TwoLetterISOLanguageName, authorizationTokenCache.AuthorizationToken);
        }

        public void CycleDomain() => endpoint.Cycle();

        public void Dispose() => endpoint.Dispose();
    }
}
