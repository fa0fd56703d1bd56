using Foundation.Common;

namespace Suite.Common.Account
{
    /// <summary>
    /// Indicates a reason for auth state change.
    /// </summary>
    public static class AuthStateReason
    {
        /// <summary>
        /// Indicates wrong username or password etc.
        /// <remarks>User must enter correct username/password combination.</remarks>
        /// </summary>
        public static readonly Reason InvalidCredentials = new Reason("InvalidCredentials", Reason.ReasonTrigger.User);

        /// <summary>
        /// Auth request has been throttled.
        /// <remarks>The app must wait some amount of time before retrying.</remarks>
        /// </summary>
        public static readonly Reason AuthRequestThrottled = new Reason("AuthRequestThrottled", Reason.ReasonTrigger.User);

        /// <summary>
        /// Multiple login failed attempts.
        /// <remarks>The app must wait some amount of time before retrying.</remarks>
        /// </summary>
        public static readonly Reason AccountLocked = new Reason("AccountLocked", Reason.ReasonTrigger.User);

        /// <summary>
        /// Auth is no longer valid.
        /// <remarks>The app must log in again in order to obtain new auth info.</remarks>
        /// </summary>
        public static readonly Reason SessionExpired = new Reason("SessionExpired", Reason.ReasonTrigger.OtherError);

        /// <summary>
        /// Request error.
        /// </summary>
        public static readonly Reason RequestError = new Reason("RequestError", Reason.ReasonTrigger.OtherError);

        /// <summary>
        /// Device is not registered.
        /// <remarks>The app must create registration on the server via REST API.</remarks>
        /// </summary>
        public static readonly Reason DeviceNotRegistered = new Reason("DeviceNotRegistered", Reason.ReasonTrigger.OtherError);

        /// <summary>
        /// Device limit exceeded.
        /// <remarks>Instructs user to log out from another device, or free up a slot.</remarks>
        /// </summary>
        public static readonly Reason DeviceLimitExceeded = new Reason("DeviceLimitExceeded", Reason.ReasonTrigger.OtherError);

        /// <summary>
        /// No premium entitlements.
        /// <remarks>The user does not have any premium content access.</remarks>
        /// </summary>
        public static readonly Reason NoPremiumEntitlements = new Reason("NoPremiumEntitlements", Reason.ReasonTrigger.OtherError);

        /// <summary>
        /// Subscription has expired.
        /// <remarks>The user does not have any premium content access.</remarks>
        /// </summary>
        public static readonly Reason SubscriptionExpired = new Reason("SubscriptionExpired", Reason.ReasonTrigger.OtherError);

        /// <summary>
        /// Email has been successfully verified.
        /// </summary>
        public static readonly Reason EmailVerified = new Reason("EmailVerified", Reason.ReasonTrigger.User);

        /// <summary>
        /// Email has not been verified.
        /// <remarks>The user must click the verification link inside the email.</remarks>
        /// </summary>
        public static readonly Reason EmailNotVerified = new Reason("EmailNotVerified", Reason.ReasonTrigger.User);

        /// <summary>
        /// Fallback for failures that match no other reason. Triggers split two ways: User for
        /// outcomes the person can act on, such as credentials, throttling, lockout and email
        /// verification, and OtherError for session, device, entitlement and connection problems.
        /// Each reason is a single shared instance built once, and its string name appears to serve
        /// as the identifier, so a new reason needs a name distinct from every existing one.
        /// Throttling and lockout both require waiting before any retry, while SessionExpired
        /// requires a new login to get fresh tokens.
        /// </summary>
        public static readonly Reason OtherError = new Reason("OtherError", Reason.ReasonTrigger.OtherError);

        /// <summary>
        /// Indicates no internet connection.
        /// </summary>
        public static readonly Reason NoInternetConnection = new Reason("NoInternetConnection", Reason.ReasonTrigger.OtherError);
    }
}
