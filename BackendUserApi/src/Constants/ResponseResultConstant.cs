/*
 * Result codes in the text form the backend sends. Most are named after a matching ResponseResult
 * member, and several codes are spelling variants with one meaning.
 */
using JetBrains.Annotations;

namespace Backend.UserApi.Constants
{
    /// <summary>
    /// API:Antwort auf das Ergebnis
    /// </summary>
    [PublicAPI]
    public static class ResponseResultConstant
    {
        public const string Ok = "OK";
        public const string NotAuthorized = "NOT_AUTHORIZED";
        /// <summary>
        /// The constant name ends in Exceeded but its text ends in EXCEED, so match on the text and
        /// not the name.
        /// </summary>
        public const string DevicesExceeded = "DEVICES_EXCEED";
        /// <summary>
        /// The text ends in EXCEED, and ResponseResult has both a SessionsExceed and a
        /// SessionsExceeded member.
        /// </summary>
        public const string SessionsExceed = "SESSIONS_EXCEED";
        public const string Error = "ERROR";
        public const string NotFound = "NOT_FOUND";
        public const string UserAlreadyExists = "USER_ALREADY_EXISTS";
        public const string LicenseNotFound = "LICENSE_NOT_FOUND";
        public const string UserAlreadyDisabled = "USER_ALREADY_DISABLED";
        public const string InvalidParams = "INVALID_PARAMS";
        public const string CarrierNotFound = "CARRIER_NOT_FOUND";
        public const string ProcessingError = "PROCESSING_ERROR";
        public const string Expired = "EXPIRED";
        public const string Invalid = "INVALID";
        public const string Forbidden = "FORBIDDEN";
        public const string ServerUnavailable = "SERVER_UNAVAILABLE";
        public const string TrafficExceed = "TRAFFIC_EXCEED";
        public const string IntervalTooLong = "INTERVAL_TOO_LONG";
        public const string IntervalInvalid = "INTERVAL_INVALID";
        public const string LicenseEditDisabled = "LICENSE_EDIT_DISABLED";
        public const string EmailNotSet = "EMAIL_NOT_SET";
        public const string EmailNotEnabled = "EMAIL_NOT_ENABLED";
        public const string InternalServerError = "INTERNAL_SERVER_ERROR";
        public const string Unlimited = "UNLIMITED";
        public const string ServerNotFound = "SERVER_NOT_FOUND";
        public const string InvalidPurchase = "INVALID_PURCHASE";
        public const string UserSuspended = "USER_SUSPENDED";
        public const string BadRequest = "BAD_REQUEST";
        public const string Checking = "CHECKING";
        public const string OauthError = "OAUTH_ERROR";
        public const string UnAuthorized = "UNAUTHORIZED";
        /// <summary>
        /// This holds the same text as TrafficExceed, so comparing against either constant matches
        /// the same responses, and the two cannot both be case labels in one switch.
        /// </summary>
        public const string TrafficExceeded = "TRAFFIC_EXCEED";
        /// <summary>
        /// Four spellings of the too-many-requests code, one per constant, while ResponseResult has
        /// only one TooManyRequests member.
        /// </summary>
        public const string TooManyRequests1 = "TOO_MANY_REQUESTS";
        public const string TooManyRequests2 = "TOOMANYREQUESTS";
        public const string TooManyRequests3 = "TOO_MANYREQUESTS";
        public const string TooManyRequests4 = "TOOMANY_REQUESTS";
    }
}
