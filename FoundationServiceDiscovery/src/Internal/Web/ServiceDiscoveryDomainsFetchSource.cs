/*
 * Turns the service discovery configuration section into a stream of domain URI lists. Initialize
 * subscribes to the configuration discoverer for that section and keeps the subscription in a bag.
 * Each update is parsed by RawSectionToDomains and pushed to DomainsObservable subscribers.
 * Initialize must run before any values appear, and Dispose completes the stream before releasing
 * the subscription.
 */
using System;
using System.Collections.Generic;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Common.Reactive;
using Foundation.Composition;
using Newtonsoft.Json.Linq;

namespace Foundation.ServiceDiscovery.Internal.Web
{
    internal sealed class ServiceDiscoveryDomainsFetchSource : IServiceDiscoveryDomainsFetchSource, IInitializable, IDisposable
    {
        private readonly IConfigurationDiscoverer _configurationDiscoverer;

        private readonly RelayObservable<IReadOnlyCollection<Uri>> _domainsObservable;

        private readonly DisposableBag _bag;

        public ServiceDiscoveryDomainsFetchSource(
            [NotNull] IConfigurationDiscoverer configurationDiscoverer)
        {
            Check.NotNull(configurationDiscoverer, nameof(configurationDiscoverer));

            _configurationDiscoverer = configurationDiscoverer;

            _domainsObservable = new RelayObservable<IReadOnlyCollection<Uri>>();

            _bag = new DisposableBag(1);
        }

        public IObservable<IReadOnlyCollection<Uri>> DomainsObservable => _domainsObservable;

        /// <summary>
        /// Reads the Domains entry as a string array and builds one Uri per item. A missing or
        /// non-array entry yields an empty list, and a string that is not a valid absolute URI
        /// makes the Uri constructor throw.
        /// </summary>
        private static IReadOnlyCollection<Uri> RawSectionToDomains(IRawSection e)
        {
            var uris = new List<Uri>();

            if (e.ToJsonObject()["Domains"] is JArray domains)
            {
                var data = domains.ToObject<string[]>();

                if (data != null)
                {
                    foreach (var line in data)
                    {
                        uris.Add(new Uri(line));
                    }
                }
            }

            return uris;
        }

        public void Initialize()
        {
            _bag.Add(_configurationDiscoverer.GetObservable(SectionKeys.ServiceDiscovery).Subscribe(OnConfigurationChanged));
        }

        public void Dispose()
        {
            _domainsObservable.OnCompleted();
            _bag.Dispose();
        }

        private void OnConfigurationChanged(IRawSection e)
        {
            var domains = RawSectionToDomains(e);

            _domainsObservable.OnNext(domains);
        }
    }
}
