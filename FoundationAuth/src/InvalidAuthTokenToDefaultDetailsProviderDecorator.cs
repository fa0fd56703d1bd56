using System;
using System.Collections.Generic;
using System.Linq;
using Foundation.Annotations;

namespace Foundation.Auth
{
    /// <summary>
    /// Decorator for the details provider that returns the default values when
    /// the token is <see cref="AuthToken.Invalid"/>.
    /// </summary>
    internal sealed class InvalidAuthTokenToDefaultDetailsProviderDecorator : IAuthTokenDetailsProvider
    {
        /// <summary>
        /// Every member except the invalid-token short-circuit forwards to this provider, so it is
        /// required and never replaced after construction.
        /// </summary>
        private readonly IAuthTokenDetailsProvider decoratee;

        public InvalidAuthTokenToDefaultDetailsProviderDecorator(IAuthTokenDetailsProvider decoratee)
        {
            // Failing here keeps a null decoratee from surfacing later as a NullReferenceException
            // on the first valid token.
            Check.NotNull(decoratee, nameof(decoratee));

            this.decoratee = decoratee;
        }

        /// <summary>
        /// Gets the user ID, but returns the empty string when the token is invalid.
        /// </summary>
        /// <param name="token">The token that may or may not be invalid.</param>
        /// <returns>The user ID, or the empty string if the token is invalid.</returns>
        public string GetUserId(IAuthToken token)
        {
            // The sentinel is the receiver, so a null token reaches the comparison as an argument
            // rather than as the target, and the outcome rests on how AuthToken.Invalid defines
            // Equals.
            if (AuthToken.Invalid.Equals(token))
            {
                return string.Empty;
            }

            // Only tokens that are not the sentinel reach the underlying provider.
            return decoratee.GetUserId(token);
        }

        /// <summary>
        /// Gets the user e-mail address, but returns the empty string when the token is invalid.
        /// </summary>
        /// <param name="token">The token that may or may not be invalid.</param>
        /// <returns>The e-mail address, or the empty string if the token is invalid.</returns>
        public string GetUserEmail(IAuthToken token)
        {
            if (AuthToken.Invalid.Equals(token))
            {
                return string.Empty;
            }

            return decoratee.GetUserEmail(token);
        }

        /// <summary>
        /// Gets the expiration date of the token, but returns the default value when the token is invalid.
        /// </summary>
        /// <param name="token">The token that may or may not be invalid.</param>
        /// <returns>The expiration date, or the default value if the token is invalid.</returns>
        public DateTime GetValidTo(IAuthToken token)
        {
            if (AuthToken.Invalid.Equals(token))
            {
                // Callers get DateTime.MinValue here, so an expiry check against the current time
                // treats the invalid token as already expired.
                return default(DateTime);
            }

            return decoratee.GetValidTo(token);
        }

        /// <summary>
        /// Gets whether the token has premium entitlements, but returns <see langword="false"/> when the token is invalid.
        /// </summary>
        /// <param name="token">The token that may or may not be invalid.</param>
        /// <returns>Whether the token has premium entitlements, or <see langword="false"/> if the token is invalid.</returns>
        public bool HasPremiumEntitlements(IAuthToken token)
        {
            if (AuthToken.Invalid.Equals(token))
            {
                // An invalid token never grants premium access, matching the empty premium key
                // list returned for the same token.
                return false;
            }

            return decoratee.HasPremiumEntitlements(token);
        }

        /// <summary>
        /// Gets the list of premium entitlement keys, but returns the empty list when the token is invalid.
        /// </summary>
        /// <param name="token">The token that may or may not be invalid.</param>
        /// <returns>The list of premium entitlement keys, or the empty list if the token is invalid.</returns>
        public IEnumerable<string> GetPremiumEntitlementsKeys(IAuthToken token)
        {
            if (AuthToken.Invalid.Equals(token))
            {
                // An empty sequence rather than null lets callers enumerate the result without a
                // null check.
                return Enumerable.Empty<string>();
            }

            return decoratee.GetPremiumEntitlementsKeys(token);
        }

        /// <summary>
        /// Gets the list of entitlement keys, but returns the empty list when the token is invalid.
        /// </summary>
        /// <param name="token">The token that may or may not be invalid.</param>
        /// <returns>The list of entitlement keys, or the empty list if the token is invalid.</returns>
        public IEnumerable<string> GetEntitlementsKeys(IAuthToken token)
        {
            if (AuthToken.Invalid.Equals(token))
            {
                return Enumerable.Empty<string>();
            }

            return decoratee.GetEntitlementsKeys(token);
        }

        /// <summary>
        /// Gets the entitlement value for the given key, but returns the default value when the token is invalid.
        /// </summary>
        /// <remarks>
        /// The default value returned for an invalid token
        /// is null for reference types.
        /// </remarks>
        /// <typeparam name="TValue">The type of the value of the entitlement.</typeparam>
        /// <param name="token">The token that may or may not be invalid.</param>
        /// <param name="key">The entitlement key.</param>
        /// <returns>The entitlement value, or the default value if the token is invalid.</returns>
        public TValue GetEntitlementValue<TValue>(IAuthToken token, string key)
        {
            if (AuthToken.Invalid.Equals(token))
            {
                // For value types this is zero or false, so callers cannot tell an invalid token
                // from a real entitlement holding that value.
                return default(TValue);
            }

            return decoratee.GetEntitlementValue<TValue>(token, key);
        }

        /// <summary>
        /// Follows the same rule as the other entitlement lookups: the sentinel token gets an empty
        /// sequence.
        /// </summary>
        public IEnumerable<string> GetPartnersEntitlement(IAuthToken token)
        {
            if (AuthToken.Invalid.Equals(token))
            {
                return Enumerable.Empty<string>();
            }

            return decoratee.GetPartnersEntitlement(token);
        }
    }
}
