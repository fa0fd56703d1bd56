/*
 * Answers premium-entitlement conditions from the current auth state and signals when that answer
 * may change. The constructor gets the auth-state value provider from the catalog, subscribes to
 * its changes, and keeps the subscription in a bag that Dispose releases. Resolve checks the
 * condition's type and then returns the current subscription's premium flag; the condition's
 * entitlement key plays no part. Each auth-state change raises ConditionsChanged so that listeners
 * resolve again.
 */
using Foundation.Annotations;
using Foundation.Auth;
using Foundation.Common;
using Foundation.Common.Data;
using Foundation.Sdk.Features;
using Foundation.Sdk.Features.Toggling;
using System;
using Foundation.Common.Primitives;
using Suite.Common.Account;

namespace Suite.Common.Features.Entitlements
{
    /// <summary>
    /// Resolves <see cref="PremiumEntitlementFeatureCondition"/>
    /// </summary>
    internal sealed class PremiumEntitlementFeatureConditionResolver : IFeatureConditionResolver, INotifyFeatureConditionsChanged, IDisposable
    {
        private readonly IAuthTokenDetailsProvider m_tokenDetailsProvider;
        private readonly DisposableBag m_subscriptions;
        private readonly IValueProvider<AuthState> m_authStateValueProvider;

        /// <summary>
        /// Initializes a new instance of the <see cref="PremiumEntitlementFeatureConditionResolver"/> class.
        /// </summary>
        public PremiumEntitlementFeatureConditionResolver(IValueProviderCatalog valueProviderCatalog, IAuthTokenDetailsProvider tokenDetailsProvider)
        {
            Check.NotNull(valueProviderCatalog, nameof(valueProviderCatalog));
            Check.NotNull(tokenDetailsProvider, nameof(tokenDetailsProvider));
            m_subscriptions = new DisposableBag(1);
            m_tokenDetailsProvider = tokenDetailsProvider;
            // Unauthorized is passed as the fallback value for the auth-state key.
            m_authStateValueProvider = valueProviderCatalog.Get(AuthState.Key, AuthState.Unauthorized);

            // If observing fails, nothing is stored and this instance never raises
            // ConditionsChanged; Resolve still reads the latest value.
            if (m_authStateValueProvider.TryObserveValueChanged(AuthStateHandler, out var subscription))
            {
                m_subscriptions.Add(subscription);
            }
        }

        /// <inheritdoc />
        public bool CanProcess(IFeatureCondition condition)
        {
            return condition is PremiumEntitlementFeatureCondition;
        }

        /// <inheritdoc />
        public bool Resolve(IFeatureCondition condition)
        {
            Check.NotNull(condition, nameof(condition));
            Check.OfType<IFeatureCondition, PremiumEntitlementFeatureCondition>(condition, nameof(condition));
            var authState = m_authStateValueProvider.Value;
            // Read at call time with no caching, so the result follows the latest auth state.
            return authState.Subscription.IsPremium;
        }

        /// <inheritdoc/>
        public event EventHandler ConditionsChanged;

        /// <summary>
        /// The event carries no state, so handlers must call Resolve again. The null-conditional
        /// call makes having no subscribers harmless.
        /// </summary>
        private void AuthStateHandler(object sender, ValueEventArgs<AuthState> args) => ConditionsChanged?.Invoke(this, EventArgs.Empty);

        /// <inheritdoc/>
        public void Dispose()
        {
            // Releasing the subscription stops the handler, so ConditionsChanged is not raised
            // after disposal.
            m_subscriptions.Dispose();
        }
    }
}
