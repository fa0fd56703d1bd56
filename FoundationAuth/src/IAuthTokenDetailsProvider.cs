/*
 * Reads details carried by an auth token: the user's id and email, expiry time, entitlement keys
 * and values, premium entitlements and partner entitlements.
 */
using System;
using System.Collections.Generic;

namespace Foundation.Auth
{
    public interface IAuthTokenDetailsProvider
    {
        string GetUserId(IAuthToken token);
        string GetUserEmail(IAuthToken token);
        DateTime GetValidTo(IAuthToken token);

        bool HasPremiumEntitlements(IAuthToken token);
        IEnumerable<string> GetPremiumEntitlementsKeys(IAuthToken token);
        
        IEnumerable<string> GetEntitlementsKeys(IAuthToken token);
        /// <summary>
        /// The caller chooses TValue for the entry named by key.
        /// </summary>
        TValue GetEntitlementValue<TValue>(IAuthToken token, string key);

        IEnumerable<string> GetPartnersEntitlement(IAuthToken token);
    }
}
