/*
 * Registers the suite's service-discovery pieces with the composition registrar as singletons:
 * configuration discoverers for suite features and diagnostic reports, a feature condition
 * resolver added to a shared collection, and implementations of the API version provider and
 * domains fetch source.
 */
using Foundation.Composition;
using Foundation.Sdk.Features.Toggling;
using Foundation.ServiceDiscovery;
using Foundation.ServiceDiscovery.Configuration;
using Suite.Common.ServiceDiscovery;
using Suite.Service.ServiceDiscovery.DiagnosticReports;
using Suite.Service.ServiceDiscovery.SuiteFeatures;
using Suite.Service.ServiceDiscovery.SuiteFeatures.Features;

namespace Suite.Service.ServiceDiscovery
{
    public sealed class AuraServiceDiscoveryComponent : ICompositionComponent
    {
        public void Register(ICompositionRegistrar registrar)
        {
            registrar.RegisterSingleton<
                /* serviceType: */IServiceConfigurationDiscoverer<SuiteFeaturesConfig>,
                /* implementationType: */SuiteFeaturesConfigDiscoverer>(false);

            // Appended to the collection of condition resolvers rather than replacing it;
            // canDuplicateRegistration: false keeps any existing entry of this type.
            registrar.AppendToSingletonCollection<IFeatureConditionResolver, SuiteFeatureConditionResolver>(canDuplicateRegistration: false);

            // The API version provider and the domains fetch source pass true for the positional
            // flag, while both configuration discoverers pass false.
            registrar.RegisterSingleton<IServiceDiscoveryApiVersionProvider, SuiteServiceDiscoveryApiVersionProvider>(true);

            registrar.RegisterSingleton<IServiceDiscoveryDomainsFetchSource, SuiteServiceDiscoveryDomainsFetchSource>(true);

            registrar.RegisterSingleton<IServiceConfigurationDiscoverer<DiagnosticReportsConfig>, DiagnosticReportsConfigDiscoverer>(false);
        }
    }
}
