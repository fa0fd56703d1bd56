/*
 * Keeps the user id global property in step with the auth token. The constructor gets the token
 * value provider, which defaults to AuthToken.Invalid, and starts observing it. Initialize writes
 * the id for the current token, each change notification writes the id for the new token, and
 * Dispose ends the observation.
 */
using System;
using Foundation.Annotations;
using Foundation.Auth;
using Foundation.Common;
using Foundation.Common.Data;
using Foundation.Composition;
using Foundation.Tracking.Distribution.Events;

namespace Suite.Common.Tracking
{
    internal sealed class UserIdGlobalPropertyAppender : IContainerScopeService, IDisposable
    {
        private readonly IAuthTokenDetailsProvider authTokenDetailsProvider;
        private readonly IGlobalPropertyAppender globalPropertyAppender;
        private readonly IValueProvider<IAuthToken> tokenValueProvider;
        /// <summary>
        /// Handle returned by the observation; disposing it ends the change notifications.
        /// </summary>
        private readonly IDisposable valueProviderDispose;

        public UserIdGlobalPropertyAppender(
            IAuthTokenDetailsProvider tokenDetailsProvider,
            IValueProviderCatalog valueProviderCatalog,
            IGlobalPropertyAppender globalPopertyAppender)
        {
            Check.NotNull(tokenDetailsProvider, nameof(tokenDetailsProvider));
            Check.NotNull(valueProviderCatalog, nameof(valueProviderCatalog));
            Check.NotNull(globalPopertyAppender, nameof(globalPopertyAppender));

            authTokenDetailsProvider = tokenDetailsProvider;
            globalPropertyAppender = globalPopertyAppender;
            tokenValueProvider = valueProviderCatalog.Get<IAuthToken>(ProviderNames.AuthToken, AuthToken.Invalid);
            // Observation starts in the constructor, so a token change before Initialize already
            // updates the property.
            tokenValueProvider.TryObserveValueChanged(OnValueChanged, out valueProviderDispose);
        }

        public void Initialize()
        {
            AppendUserId(tokenValueProvider.Value);
        }

        public void Dispose()
        {
            // The null-conditional call covers a handle that was never set by the observation
            // call.
            valueProviderDispose?.Dispose();
        }

        private void OnValueChanged(object sender, ValueEventArgs<IAuthToken> e)
        {
            AppendUserId(e.Value);
        }

        private void AppendUserId(IAuthToken token)
        {
            // The id comes from the details provider for whatever token is current, the Invalid
            // default included, and its result is written as is.
            var userId = authTokenDetailsProvider.GetUserId(token);
            globalPropertyAppender.AddGlobalProperty(PropertyNames.UserId, userId);
        }
    }
}
