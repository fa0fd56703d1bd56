using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Foundation.Common.Rpc.Subscription
{
    /// <summary>
    /// The account's subscription as the account backend reports it.
    /// </summary>
    [DataContract]
    public sealed class SubscriptionStatus
    {
        /// <summary>
        /// Each DataMember name is the field the backend sends. Changing the string breaks reading
        /// replies, while renaming the property does not.
        /// </summary>
        [DataMember(Name = "is_anonymous")]
        public bool IsAnonymous { get; set; }

        [DataMember(Name = "is_premium")]
        public bool IsPremium { get; set; }

        [DataMember(Name = "email")]
        public string Email { get; set; }

        /// <summary>
        /// This is nullable so that a reply without an expiry can be represented.
        /// </summary>
        [DataMember(Name = "expires")]
        public DateTime? Expires { get; set; }
    }

    [DataContract]
    public sealed class SubscriptionConfiguration
    {
        /// <summary>
        /// An instance made in code starts with an empty list rather than null.
        /// </summary>
        [DataMember(Name = "plans")]
        public IList<string> Plans { get; set; } = new List<string>();
    }

    [DataContract]
    public sealed class SignInInfo
    {
        [DataMember(Name = "email")]
        public string Email { get; set; }

        /// <summary>
        /// This holds the password in plain text as it is sent. Instances should not be logged or
        /// kept longer than the sign-in needs.
        /// </summary>
        [DataMember(Name = "password")]
        public string Password { get; set; }
    }

    [DataContract]
    public sealed class AVUserSignInInfo
    {
        [DataMember(Name = "token")]
        public string Token { get; set; }
    }

    [DataContract]
    public sealed class Bandwidth
    {
        /// <summary>
        /// Used and Limit are 64-bit, so large counts do not overflow.
        /// </summary>
        [DataMember(Name = "used")]
        public long Used { get; set; }

        [DataMember(Name = "limit")]
        public long Limit { get; set; }
    }

    [DataContract]
    public sealed class BandwidthStatus
    {
        [DataMember(Name = "limit_reached")]
        public bool LimitReached { get; set; }
    }

    [DataContract]
    public sealed class DeviceLinkStatus
    {
        [DataMember(Name = "sent")]
        public bool Sent { get; set; }
    }

    [DataContract]
    public sealed class PaymentDetails
    {
        [DataMember(Name = "method")]
        public string Method { get; set; }

        [DataMember(Name = "token")]
        public string Token { get; set; }
    }

    [DataContract]
    public sealed class PurchaseReceipt
    {
        [DataMember(Name = "purchased")]
        public bool Purchased { get; set; }

        [DataMember(Name = "receipt")]
        public string Receipt { get; set; }
    }

    [DataContract]
    public sealed class UpsellProduct
    {
        [DataMember(Name = "id")]
        public string Id { get; set; }
    }

    [DataContract]
    public sealed class RedeemInfo
    {
        [DataMember(Name = "code")]
        public string Code { get; set; }
    }

    [DataContract]
    public sealed class RedeemStatus
    {
        [DataMember(Name = "redeemed")]
        public bool Redeemed { get; set; }
    }

    [DataContract]
    public sealed class GoogleSigninInfo
    {
        [DataMember(Name = "id_token")]
        public string IdToken { get; set; }
    }

    [DataContract]
    public sealed class GoogleSigninStatus
    {
        [DataMember(Name = "linked")]
        public bool Linked { get; set; }
    }

    [DataContract]
    public sealed class SupportChatParameters
    {
        [DataMember(Name = "language")]
        public string Language { get; set; }
    }

    [DataContract]
    public sealed class SupportChatConfig
    {
        /// <summary>
        /// This is deserialized as a Uri, so a value that is not a well-formed URI fails to read
        /// instead of arriving as text.
        /// </summary>
        [DataMember(Name = "url")]
        public Uri Url { get; set; }
    }
}
