/*
 * Keeps the Hydra service-discovery sections subscribed for the current profile value, which is
 * used as the virtual location. Initialize registers a profile-change handler and then subscribes
 * for the present value; every later change goes through the same resubscribe path. Each
 * resubscribe disposes the previous subscription, opens a batch on the discoverer and requests an
 * observable for each Hydra section key, converted with AsHot. Dispose releases both the current
 * discovery subscription and the profile-change subscription.
 */
using System;
using System.Collections.Generic;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Common.Data;
using Foundation.Common.Reactive;
using Foundation.Composition;
using Foundation.ServiceDiscovery;
using Foundation.Sdk.Features;
using UnifiedSDK.Core;

namespace Foundation.Vpn.Hydra
{
    using System.Linq;

    sealed class HydraConfigurationCachingService : IContainerScopeService
    {
        private readonly IBatchedConfigurationDiscoverer configurationDiscoverer;
        private readonly IValueProviderCatalog valueProviderCatalog;
        private readonly IFeatureManager featureManager;
        /// <summary>
        /// Holds only the profile-change subscription, hence the capacity of one.
        /// </summary>
        private readonly DisposableBag disposables;
        /// <summary>
        /// Replaced on every profile change; kept separate from the bag so it can be swapped
        /// without disposing the bag.
        /// </summary>
        private IDisposable configurationSubscription;

        public HydraConfigurationCachingService([NotNull] IBatchedConfigurationDiscoverer configurationDiscoverer,
                                                [NotNull] IValueProviderCatalog valueProviderCatalog,
                                                [NotNull] IFeatureManager featureManager)
        {
            this.configurationDiscoverer = Check.NotNull(configurationDiscoverer, nameof(configurationDiscoverer));
            this.valueProviderCatalog = Check.NotNull(valueProviderCatalog, nameof(valueProviderCatalog));
            this.featureManager = Check.NotNull(featureManager, nameof(featureManager));
            this.disposables = new DisposableBag(1);
        }

        public void Initialize()
        {
            var profileProvider = this.valueProviderCatalog.Get<string>(Names.ProfileValueProvider);

            // If the provider cannot be observed, no handler is registered and only the initial
            // value below is ever used.
            if (profileProvider.TryObserveValueChanged(this.OnProfileChanged, out var subscription))
            {
                this.disposables.Add(subscription);
            }

            this.SubscribeConfigurationDiscoverer(profileProvider.Value);
        }

        public void Dispose()
        {
            this.configurationSubscription?.Dispose();
            this.disposables.Dispose();
        }

        private void OnProfileChanged(object sender, ValueEventArgs<string> e)
        {
            this.SubscribeConfigurationDiscoverer(e.Value);
        }

        private void SubscribeConfigurationDiscoverer(string location)
        {
            var virtualLocation = new VpnLocation(location);

            // Released before new requests are made so observables for the old location do not
            // stay alive beside the new ones.
            this.configurationSubscription?.Dispose();

            // Requests made inside this using block belong to one batch, which is closed when the
            // block ends.
            using (this.configurationDiscoverer.OpenBatch())
            {
                // Every key gets the same reason and the same virtual location, and the result is
                // stored so the next resubscribe or Dispose can release it.
                this.configurationSubscription = Disposable.Create(HydraSectionKeys()
                                                                   .Select(key => this.configurationDiscoverer
                                                                                   .GetObservable(key,
                                                                                                  ServiceDiscoveryReason.VirtualLocationChange,
                                                                                                  builder => builder.WithVirtualLocation(virtualLocation))
                                                                                   .AsHot()));
            }
        }

        /// <summary>
        /// Internal and static so other code can use the same fixed list of seven keys, with
        /// Template first.
        /// </summary>
        internal static IEnumerable<SectionKey> HydraSectionKeys()
        {
            yield return SectionKeys.Template;
            yield return SectionKeys.SNIs;
            yield return SectionKeys.Patterns;
            yield return SectionKeys.Routes;
            yield return SectionKeys.Ssl;
            yield return SectionKeys.UnifiedProtocols;
            yield return SectionKeys.RoutesUnified;
        }
    }
}
