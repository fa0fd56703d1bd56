/*
 * Parses the token's JWT and takes the first claim of type "SubscriptionEntitlements" whose value
 * type is "JSON", reading it as a JSON object. One method returns the object's property names; the
 * other converts a single property's value to the requested type. Malformed JSON is swallowed, so
 * callers get an empty list or default instead of an exception.
 */
using System.Security.Claims;
using Microsoft.IdentityModel.JsonWebTokens;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Foundation.AuraPlatform.Auth;

internal static class AuthTokenHelper
{
    public static IEnumerable<string> ExtractEntitlementsKeys(AuraAuthToken authToken)
    {
        var jsonWebToken = new JsonWebToken(authToken.Value);

        var claim = jsonWebToken.Claims.FirstOrDefault(x =>
            string.Equals(x.Type, "SubscriptionEntitlements", StringComparison.Ordinal));

        // A missing claim makes claim null, and null never equals "JSON", so it falls through to
        // the empty result.
        if (claim?.ValueType == "JSON")
        {
            try
            {
                var json = JObject.Parse(claim.Value);
                // The array is built inside the try, so the caller receives a finished list of
                // keys.
                return json.Properties().Select(x => x.Name).ToArray();
            }
            catch (JsonException)
            {
            }
        }

        return Enumerable.Empty<string>();
    }
    
    public static TValue ExtractEntitlementValue<TValue>(AuraAuthToken authToken, string key)
    {
        var jsonWebToken = new JsonWebToken(authToken.Value);

        var claim = jsonWebToken.Claims.FirstOrDefault(x =>
            string.Equals(x.Type, "SubscriptionEntitlements", StringComparison.Ordinal));

        if (claim?.ValueType == "JSON")
        {
            try
            {
                var json = JObject.Parse(claim.Value);
                // The key match is ordinal and case-sensitive, and the first matching property
                // wins.
                var entitlement = json.Properties().FirstOrDefault(x => string.Equals(key, x.Name, StringComparison.Ordinal));
                
                if (entitlement != null && entitlement.Value != null)
                {
                    return entitlement.Value.ToObject<TValue>();
                }

            }
            catch (JsonException)
            {
            }
        }
        
        // Default is null for reference and nullable types and zero or false for other value
        // types; for example bool? gives null.
        return default!;
    }
}
