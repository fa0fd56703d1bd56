using System.Runtime.Serialization;
using Foundation.Auth;

namespace Suite.Common.Account
{
    /// <summary>
    /// Implements Foundation authentication state service results.
    /// </summary>
    [DataContract]
    public record AuthState
    {
        /// <summary>
        /// The key of the current authentication state among the value providers.
        /// </summary>
        public const string Key = nameof(AuthState);

        /// <summary>
        /// Indicates unauthorized state.
        /// </summary>
        public static readonly AuthState Unauthorized = new(AuthToken.Invalid, AuthToken.Invalid, SubscriptionInfo.Unauthorized);

        /// <summary>
        /// Gets subscription info.
        /// </summary>
        [DataMember]
        public SubscriptionInfo Subscription { get; init; }

        /// <summary>
        /// Compared against AuthToken.Invalid by IsAuthorized, so an unauthorized state must carry
        /// that exact token here rather than null.
        /// </summary>
        [DataMember]
        public IAuthToken AccessToken { get; init; }

        /// <summary>
        /// Unauthorized uses AuthToken.Invalid here too; record equality includes both tokens and
        /// the subscription.
        /// </summary>
        [DataMember]
        public IAuthToken RefreshToken { get; init; }

        /// <summary>
        /// Instantiates a new instance of the <see cref="AuthState"/> class.
        /// </summary>
        /// <param name="accessToken">Auth token.</param>
        /// <param name="refreshToken">Refresh token.</param>
        /// <param name="subscription">Subscription info.</param>
        public AuthState(IAuthToken accessToken, IAuthToken refreshToken, SubscriptionInfo subscription)
        {
            AccessToken = accessToken;
            RefreshToken = refreshToken;
            Subscription = subscription;
        }

        /// <summary>
        /// Returns string that represents current object.
        /// </summary>
        public override string ToString()
        {
            // Includes the email and the access token's string form, so this text reaches logs
            // wherever the state is logged or interpolated.
            return $"IsActive={Subscription.IsActive}; IsPremium={Subscription.IsPremium}; Email={Subscription.Email}; JWT={AccessToken}";
        }
    }
}
