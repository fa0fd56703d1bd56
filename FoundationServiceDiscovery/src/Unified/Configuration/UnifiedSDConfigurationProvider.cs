using System;
using System.Linq;
using Foundation.Annotations;
using Foundation.Common.Data;
using Foundation.Common.Reactive;
using Foundation.ServiceDiscovery.Internal.Web;

namespace Foundation.ServiceDiscovery.Unified.Configuration
{
    /// <summary>
    ///     • The unified service discovery is reached where the configuration service is: at the first
    ///       of the configuration service's domains, whatever the parameters.
    /// </summary>
    internal sealed class UnifiedSDConfigurationProvider : IConfigurationProvider, IDisposable
    {
        /// <summary>
        /// Starts at the first default domain, so an endpoint exists before the domains source
        /// first emits.
        /// </summary>
        private readonly Valuable<Uri> _apiEndpoint = Valuable.Create(CdmsDomainsFetchService.DefaultDomains.First());
        private readonly IDisposable _subscription;

        public UnifiedSDConfigurationProvider([NotNull] ICdmsDomainsSource domainsSource)
        {
            Check.NotNull(domainsSource, nameof(domainsSource));

            _subscription = domainsSource.DomainsObservable.Subscribe(domains =>
            {
                var first = domains.FirstOrDefault();
                // An empty domain list keeps the previous endpoint instead of clearing it.
                if (first != null)
                {
                    _apiEndpoint.Value = first;
                }
            });
        }

        /// <summary>
        /// Every configuration shares the same value, so the parameters have no effect and each
        /// domain update reaches all holders.
        /// </summary>
        public UnifiedSDConfiguration GetConfiguration(ServiceDiscoveryParameters parameters) => new UnifiedSDConfiguration(_apiEndpoint);

        /// <summary>
        /// After disposal no more updates arrive, and the endpoint keeps its last value.
        /// </summary>
        public void Dispose() => _subscription.Dispose();
    }
}
