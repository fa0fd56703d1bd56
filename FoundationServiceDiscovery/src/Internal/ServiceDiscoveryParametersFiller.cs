/*
 * Fills a parameters builder for one section. The API version comes from the version provider for
 * that section key. The remaining fixed-name parameters take their values from the product
 * instance, a constant brand and a protobuf flag. The flag is read from the value-provider catalog
 * and is off by default.
 */
using Foundation.Annotations;
using Foundation.BuildTime;
using Foundation.Common;
using Foundation.Common.Data;
using Foundation.Sdk;

namespace Foundation.ServiceDiscovery.Internal
{
    [SourceSpecific(SourceKeys.Family)]
    [AutoInject]
    internal sealed class ServiceDiscoveryParametersFiller : IServiceDiscoveryParametersFiller
    {
        private readonly IServiceDiscoveryApiVersionProvider _apiVersionProvider;
        private readonly IValueProvider<Bool> _protobufValueProvider;
        private readonly IProductInstance _productInstance;

        public ServiceDiscoveryParametersFiller(
            [NotNull] IProductInstance productInstance,
            [NotNull] IValueProviderCatalog valueProviderCatalog,
            [NotNull] IServiceDiscoveryApiVersionProvider apiVersionProvider)
        {
            Check.NotNull(productInstance, nameof(productInstance));
            Check.NotNull(valueProviderCatalog, nameof(valueProviderCatalog));
            Check.NotNull(apiVersionProvider, nameof(apiVersionProvider));

            _productInstance = productInstance;
            _apiVersionProvider = apiVersionProvider;
            // The entry name is built from the class name, giving
            // "ServiceDiscoveryParametersFiller.Protobuf", with Bool.False used when nothing else
            // supplies a value.
            _protobufValueProvider = valueProviderCatalog.Get(nameof(ServiceDiscoveryParametersFiller) + "." + "Protobuf", Bool.False);
        }

        public void Fill(SectionKey sectionKey, IServiceDiscoveryParametersBuilder builder)
        {
            Check.NotNull(builder, nameof(builder));

            // The version is looked up per section key, so different sections can be requested
            // under different API versions.
            builder.SetApiVersion(_apiVersionProvider.GetApiVersion(sectionKey));

            builder.SetParameter("application_brand", "Gold");
            builder.SetParameter("application_channel", _productInstance.ServiceDiscoveryChannel.Value);
            builder.SetParameter("application_brand_parent", _productInstance.AlternativeBrand);
            builder.SetParameter("application_legislation", _productInstance.AlternativeCanonicalName);
            // Only three version components are sent, for example 2.5.1.
            builder.SetParameter("application_version", _productInstance.Version.ToString(3));
            builder.SetParameter("device_id", _productInstance.DeviceHash.Value);
            // The flag is read on every Fill and sent as the text "1" when true and "0" when
            // false.
            builder.SetParameter("return_protobuf", (bool)_protobufValueProvider.Value ? "1" : "0");
        }
    }
}
