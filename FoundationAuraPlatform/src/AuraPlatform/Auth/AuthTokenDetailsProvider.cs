/*
 * Reads user details from the raw JWT string inside an AuraAuthToken: subject, the email claim,
 * expiry, and entitlement data taken from the SubscriptionEntitlements claim via AuthTokenHelper.
 * Each call converts with ToAuthToken first, so other token types raise NotSupportedException, and
 * the token is parsed again on every call with nothing cached.
 */
using System.Security.Claims;
using Foundation.Auth;
using Microsoft.IdentityModel.JsonWebTokens;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Foundation.AuraPlatform.Auth;

internal sealed class AuthTokenDetailsProvider : IAuthTokenDetailsProvider
{
    public string GetUserId(IAuthToken token)
    {
        var jsonWebToken = new JsonWebToken(token.ToAuthToken().Value);

        return jsonWebToken.Subject;
    }

    public string GetUserEmail(IAuthToken token)
    {
        var jsonWebToken = new JsonWebToken(token.ToAuthToken().Value);

        try
        {
            // First throws InvalidOperationException when no claim is named exactly "email"
            // (case-sensitive); that is rethrown as JwtClaimNotFoundException with the original as
            // inner exception.
            return jsonWebToken.Claims.First(x =>
                string.Equals(x.Type, "email", StringComparison.Ordinal)).Value;
        }
        catch (InvalidOperationException ex)
        {
            throw new Exceptions.JwtClaimNotFoundException("email", ex);
        }
    }

    public DateTime GetValidTo(IAuthToken token)
    {
        return new JsonWebToken(token.ToAuthToken().Value).ValidTo;
    }
    
    public bool HasPremiumEntitlements(IAuthToken token)
    {
        return this.GetEntitlementsKeys(token).Any(x => x.EndsWith("_PAID", StringComparison.OrdinalIgnoreCase));
    }

    public IEnumerable<string> GetPremiumEntitlementsKeys(IAuthToken token)
    {
        // Keeps keys ending in "_PAID" in any case and strips those five characters, so
        // "Video_PAID" becomes "Video" and "music_paid" becomes "music".
        return this.GetEntitlementsKeys(token)
            .Where(x => x.EndsWith("_PAID", StringComparison.OrdinalIgnoreCase))
            .Select(x => x.Remove(x.Length - 5))
            .ToArray();
    }

    public IEnumerable<string> GetEntitlementsKeys(IAuthToken token)
    {
        return AuthTokenHelper.ExtractEntitlementsKeys(token.ToAuthToken());
    }

    public TValue GetEntitlementValue<TValue>(IAuthToken token, string key)
    {
        return AuthTokenHelper.ExtractEntitlementValue<TValue>(token.ToAuthToken(), key);
    }

    public IEnumerable<string> GetPartnersEntitlement(IAuthToken token)
    {
        var entitlement = this.GetEntitlementValue<string[]>(token, "PartnerEntitlements");

        // A missing key or an unparsable claim yields default (null) from the helper, which
        // becomes an empty sequence here.
        return entitlement ?? Enumerable.Empty<string>();
    }
}
