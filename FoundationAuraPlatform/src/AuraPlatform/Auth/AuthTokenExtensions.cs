/*
 * Entitlement checks on an IAuthToken. Both public checks return false for AuthToken.Invalid
 * before any parsing; otherwise they convert through ToAuthToken, which accepts only AuraAuthToken
 * instances.
 */
using Foundation.Auth;

namespace Foundation.AuraPlatform.Auth;

public static class AuthTokenExtensions
{
    public static bool IsEntitlementPresent(this IAuthToken token, string entitlementKey)
    {
        Annotations.Check.NotNull(token, nameof(token));

        if (token.Equals(AuthToken.Invalid))
        {
            return false;
        }

        return AuthTokenHelper.ExtractEntitlementsKeys(token.ToAuthToken()).Contains(entitlementKey);
    }
    
    public static bool IsEntitlementEnabled(this IAuthToken token, string entitlementKey)
    {
        Annotations.Check.NotNull(token, nameof(token));
        
        if (token.Equals(AuthToken.Invalid))
        {
            return false;
        }

        // Comparing to true turns a null result (key absent or claim unreadable) and an explicit
        // false into the same answer, false.
        return AuthTokenHelper.ExtractEntitlementValue<bool?>(token.ToAuthToken(), entitlementKey) == true;
    }
    
    internal static AuraAuthToken ToAuthToken(this IAuthToken token)
    {
        Annotations.Check.NotNull(token, nameof(token));

        // Any other implementation fails here, with its runtime type in the message.
        if (token is not AuraAuthToken authToken)
        {
            throw new NotSupportedException($"Token type {token.GetType()} is not supported.");
        }

        return authToken;
    }
}
