// ReSharper disable MemberCanBePrivate.Global

namespace Backend.UserApi.Constants
{
    /// <summary>
    /// These are string codes for response results. Most names match members of the ResponseResult
    /// enum. The enum also has members with no string here, such as None, Error, NotResponding,
    /// RequestTimeout, TransportError, NoInternetConnection and ServerNotAnswering.
    /// </summary>
    public static class ResponseResultConstant
    {
        public const string Ok = "OK";
        
        public const string NotAuthorized = "NOT_AUTHORIZED";
        
        public const string DevicesExceed = "DEVICES_EXCEED";
        
        public const string SessionsExceed = "SESSIONS_EXCEED";
        
        public const string NotFound = "NOT_FOUND";
        
        public const string Invalid = "INVALID";
        
        public const string Forbidden = "FORBIDDEN";
        
        public const string ServerUnavailable = "SERVER_UNAVAILABLE";
        
        public const string TrafficExceed = "TRAFFIC_EXCEED";
        
        public const string InternalServerError = "INTERNAL_SERVER_ERROR";
        
        /// <summary>
        /// This is a spaced, mixed-case phrase, unlike the upper-case underscore codes, so a
        /// case-sensitive comparison against InternalServerError never matches it.
        /// </summary>
        public const string InternalServerError2 = "Internal Server Error";
        
        public const string Unlimited = "UNLIMITED";
        
        public const string UserSuspended = "USER_SUSPENDED";
        
        public const string BadRequest = "BAD_REQUEST";
        
        public const string OauthError = "OAUTH_ERROR";

        public const string RequestLimitExceed = "REQUEST_LIMIT_EXCEED";

        public const string CarrierDisabled = "CARRIER_DISABLED";
        
        /// <summary>
        /// AuthFailed is a separate code from both authorization codes.
        /// </summary>
        public const string AuthFailed = "AUTH_FAILED";
        
        /// <summary>
        /// UNAUTHORIZED and NOT_AUTHORIZED are different strings, so each must be checked on its
        /// own.
        /// </summary>
        public const string UnAuthorized = "UNAUTHORIZED";
        
        public const string InvalidDeviceId = "INVALID_DEVICE_ID";
        
        public const string FeatureNotFound = "FEATURE_NOT_FOUND";

        public const string UnsupportedVersion = "UNSUPPORTED_VERSION";

        public const string SessionTrafficExceed = "SESSION_TRAFFIC_EXCEED";

        public const string SessionNotFound = "SESSION_NOT_FOUND";
    }
}
