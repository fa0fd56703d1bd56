/*
 * Answers entitlement feature conditions by checking whether the current auth token's entitlement
 * keys include the condition's key. It raises ConditionsChanged whenever the token changes, so
 * listeners can evaluate their conditions again. The constructor gets the token value provider
 * from the catalog and subscribes to its changes, keeping the subscription in a bag that Dispose
 * releases. Resolve reads the token on each call, so it never returns entitlements cached from an
 * earlier token.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

using Foundation;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Common.Data;
using Foundation.Sdk.Composition;
using Foundation.Sdk.Features;
using Foundation.Sdk.Features.Toggling;
using Foundation.Auth;
using Foundation.AuraPlatform.Auth;

namespace Foundation.AuraPlatform.Features.Entitlements
{
    internal sealed class EntitlementFeatureConditionResolver :
        Sdk.Features.Toggling.IFeatureConditionResolver,
        INotifyFeatureConditionsChanged,
        IDisposable
    {
        /// <summary>
        /// Holds the token subscription so that Dispose can release it.
        /// </summary>
        private readonly DisposableBag _disposables = new DisposableBag(1);
        private readonly IAuthTokenDetailsProvider _tokenDetailsProvider;
        private readonly
            IValueProvider<Foundation.Auth.IAuthToken> _authTokenValueProvider;

        public EntitlementFeatureConditionResolver(IValueProviderCatalog valueProviderCatalog,
                                                   IAuthTokenDetailsProvider tokenDetailsProvider)
        {
            Check.NotNull(valueProviderCatalog, nameof(valueProviderCatalog));
            Check.NotNull(tokenDetailsProvider, nameof(tokenDetailsProvider));

            _tokenDetailsProvider = tokenDetailsProvider;

            // AuthToken.Invalid is passed as the provider's default token value.
            _authTokenValueProvider = valueProviderCatalog
                .Get<Foundation.Auth.IAuthToken>(ProviderKeys.AuthToken, AuthToken.Invalid);

            IDisposable subscription;
            // If the provider cannot be observed, nothing is kept and ConditionsChanged never
            // fires, but Resolve still reads the latest token on each call.
            if (_authTokenValueProvider.TryObserveValueChanged(AuthTokenChanged,
                                                              out subscription))
            {
                _disposables.Add(subscription);
            }
        }
        private EventHandler _conditionsChanged;
        public event EventHandler ConditionsChanged
        {
            add
            {
                EventHandler handler;
                // Lock-free add: combine onto the delegate that was read and publish it with
                // CompareExchange only if the field still holds that delegate; otherwise retry
                // with the newer one, so concurrent subscribers never overwrite each other.
                EventHandler origHandler = _conditionsChanged;
                do
                {
                    handler = origHandler;
                    EventHandler newHandler =
                            (EventHandler)Delegate.Combine(handler, value);
                    origHandler = Interlocked.CompareExchange<EventHandler>(ref _conditionsChanged,
                                                                            newHandler,
                                                                            handler);
                } while (origHandler != handler);
            }
            remove
            {
                EventHandler handler;
                // Same retry loop as add, using Delegate.Remove; removing a handler that was never
                // added leaves the list unchanged.
                EventHandler origHandler = _conditionsChanged;
                do
                {
                    handler = origHandler;
                    EventHandler newHandler =
                            (EventHandler)Delegate.Remove(handler, value);
                    origHandler = Interlocked.CompareExchange<EventHandler>(ref _conditionsChanged,
                                                                            newHandler, handler);
                } while (origHandler != handler);
            }
        }

        public void Dispose()
        {
            _disposables.Dispose();
        }

        /// <summary>
        /// Claims only EntitlementFeatureCondition instances, which is the type Resolve converts
        /// the condition to.
        /// </summary>
        public bool CanProcess(IFeatureCondition condition)
        {
            return (condition is EntitlementFeatureCondition);
        }

        public bool Resolve(IFeatureCondition condition)
        {
            Check.NotNull(condition, nameof(condition));

            EntitlementFeatureCondition cond = Check
                .OfType<IFeatureCondition, EntitlementFeatureCondition>(condition, nameof(condition));

            // Keys are fetched for the token at call time, e.g. keys {"pro","beta"} with condition
            // "pro" give true, and with "trial" give false.
            return _tokenDetailsProvider
                .GetEntitlementsKeys(_authTokenValueProvider.Value)
                .Contains(cond.EntitlementKey);
        }


        private void AuthTokenChanged(object sender, ValueEventArgs<Foundation.Auth.IAuthToken> e)
        {
            // The field is read once before invoking; the new token is not passed on, so listeners
            // must call Resolve again.
            _conditionsChanged?.Invoke(this, EventArgs.Empty);
        }
    }

}
