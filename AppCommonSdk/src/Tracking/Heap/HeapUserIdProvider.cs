/*
 * Returns the Heap user id derived from the current auth token in the shared value catalog, or an
 * empty string when that token equals AuthToken.Invalid.
 */
using Foundation.Annotations;
using Foundation.Auth;
using Foundation.Common.Data;
using Foundation.Tracking.Heap.Abstraction;
using JetBrains.Annotations;
using NotNullAttribute = JetBrains.Annotations.NotNullAttribute;
using System;

#nullable enable
namespace App.Common.Sdk.Tracking.Heap
{
    internal class HeapUserIdProvider : IHeapUserIdProvider
    {
        private readonly IAuthTokenDetailsProvider _authTokenDetailsProvider;
        private readonly IValueProvider<IAuthToken> _authTokenValuable;

        public HeapUserIdProvider(
            [NotNull] IValueProviderCatalog valueProviderCatalog,
            [NotNull] IAuthTokenDetailsProvider tokenDetailsProvider)
        {
            valueProviderCatalog.CheckNotNull(nameof(valueProviderCatalog));
            tokenDetailsProvider.CheckNotNull(nameof(tokenDetailsProvider));

            _authTokenDetailsProvider = tokenDetailsProvider;
            // The provider is kept rather than its value, so each GetUserId call sees the token
            // current at that moment.
            _authTokenValuable = valueProviderCatalog.Get<IAuthToken>("AuthToken");
        }

        /// <inheritdoc />
        public string GetUserId()
        {
            var authToken = _authTokenValuable.Value;
            // An invalid token goes straight to an empty string without asking the details
            // provider.
            return !AuthToken.Invalid.Equals(authToken)
                ? _authTokenDetailsProvider.GetUserId(authToken)
                : string.Empty;
        }
    }
}
