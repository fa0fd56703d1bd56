/*
 * Connects the domains fetch source to the shared domains relay for the lifetime of a container
 * scope, and is registered only for the premium assembly family. Until Initialize runs, nothing
 * from the fetch source reaches the relay's subscribers. The subscription made there sits in a
 * disposable bag, and Dispose releases it, which detaches the fetch source from the relay.
 */
using System;
using System.Collections.Generic;
using Foundation.Annotations;
using Foundation.BuildTime;
using Foundation.Common;
using Foundation.Composition;

namespace Foundation.ServiceDiscovery.Internal.Web
{
    [ContainerScopeAutoInject]
    [ConditionalOnAssembly(Assembly.Families.Premium)]
    internal sealed class CdmsDomainsFetchService : IContainerScopeService, IDisposable
    {
        /// <summary>
        /// Public list of built-in discovery hosts, kept separately from what the fetch source
        /// delivers; the platform backend setting, read at each use, replaces them with its one address.
        /// </summary>
        public static IReadOnlyCollection<Uri> DefaultDomains => PlatformBackendSetting.TryGetUrl(out var backendUrl) ? new[] { backendUrl } : new[]
        {
            new Uri("https://node1.discovery.example"),
            new Uri("https://node2.discovery.example"),
            new Uri("https://node3.discovery.example"),
            new Uri("https://node4.discovery.example"),
            new Uri("https://node5.discovery.example"),
        };

        private readonly IServiceDiscoveryDomainsFetchSource _domainsFetchSource;
        private readonly CdmsDomainsRelay _domainsRelay;
        private readonly DisposableBag _disposables;

        public CdmsDomainsFetchService([NotNull] IServiceDiscoveryDomainsFetchSource domainsFetchSource, [NotNull] CdmsDomainsRelay domainsRelay)
        {
            Check.NotNull(domainsFetchSource, nameof(domainsFetchSource));
            Check.NotNull(domainsRelay, nameof(domainsRelay));

            _domainsFetchSource = domainsFetchSource;
            _domainsRelay = domainsRelay;
            // Sized for the single subscription that Initialize adds.
            _disposables = new DisposableBag(1);
        }

        public void Initialize()
        {
            // Attach returns the subscription of the relay to the fetch source's observable;
            // keeping it in the bag ties its end to this service's disposal.
            _disposables.Add(_domainsRelay.Attach(_domainsFetchSource.DomainsObservable));
        }

        public void Dispose()
        {
            _disposables.Dispose();
        }
    }
}
