/*
 * Watches the catalog's "IsPremium" boolean value and asks the service discovery controls to
 * refresh sections whenever it changes. The constructor only stores its dependencies. Subscribing
 * happens in Initialize, which must run before any change is seen. The subscription handle is kept
 * in the bag, and Dispose releases it to stop further requests.
 */
using Foundation.Common;
using Foundation.Common.Data;
using Foundation.Annotations;
using System;
using Foundation.Composition;

namespace Foundation.ServiceDiscovery.Internal
{
    /// <summary>
    ///     • Triggers a service discovery update when is premium changed.
    /// </summary>
    internal sealed class IsPremiumChangedServiceDiscoveryTrigger : Foundation.Composition.IContainerScopeService, IDisposable
    {
        private readonly IValueProviderCatalog valueProviderCatalog;
        private readonly IServiceDiscoveryControls controls;
        private readonly DisposableBag bag;

        /// <inheritdoc />
        public IsPremiumChangedServiceDiscoveryTrigger(IValueProviderCatalog valueProviderCatalog, IServiceDiscoveryControls serviceDiscoveryControls)
        {
            Check.NotNull(valueProviderCatalog, nameof(valueProviderCatalog));
            Check.NotNull(serviceDiscoveryControls, nameof(serviceDiscoveryControls));
            this.valueProviderCatalog = valueProviderCatalog;
            this.controls = serviceDiscoveryControls;
            this.bag = new DisposableBag();
        }

        /// <summary>
        ///     • Initializes this instance.
        /// </summary>
        public void Initialize()
        {
            // A missing catalog entry falls back to Bool.False; if observing fails, no
            // subscription is stored and changes go untracked, and calling Initialize twice adds a
            // second subscription.
            if (valueProviderCatalog.Get<Bool>("IsPremium", Bool.False).TryObserveValueChanged(OnIsPremiumChanged, out var subscription))
            {
                bag.Add(subscription);
            }
        }

        /// <inheritdoc />
        public void Dispose()
        {
            bag.Dispose();
        }

        #region Handlers

        private void OnIsPremiumChanged(object sender, ValueEventArgs<Bool> e)
        {
            // Every change, whatever the new value in e, sends one update request that carries
            // only a reason.
            this.controls.RequestSectionsUpdate(new Common.Reason("isPremium changed"));
        }

        #endregion
    }
}
