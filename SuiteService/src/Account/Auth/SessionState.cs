/*
 * Immutable record pairing session tokens with subscription info. Both are marked as data members
 * for data-contract serialization.
 */
using System.Runtime.Serialization;
using Foundation.Auth;
using Suite.Common.Account;

namespace Suite.Service.Account.Auth
{
    [DataContract]
    internal sealed record SessionState
    {
        /// <summary>
        /// Shared signed-out sentinel. Because records compare by value, any state with equal
        /// tokens and subscription is equal to it.
        /// </summary>
        public static readonly SessionState Unauthorized = new(SessionTokens.Invalid, SubscriptionInfo.Unauthorized);

        public SessionState(
            SessionTokens    sessionTokens,
            SubscriptionInfo subscription
        )
        {
            SessionTokens = sessionTokens;
            Subscription  = subscription;
        }
        
        [DataMember]
        public SessionTokens SessionTokens { get; init; }

        [DataMember]
        public SubscriptionInfo Subscription { get; init; }
    }
}
