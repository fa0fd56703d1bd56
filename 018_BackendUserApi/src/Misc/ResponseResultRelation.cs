/*
 * Lists the backend's result codes paired with the ResponseResult each one stands for, as
 * string/enum key-value pairs.
 */
using System.Collections.Generic;
using Backend.UserApi.Model.Enums;

namespace Backend.UserApi.Misc
{
    /// <summary>
    /// Carries no state; its only member is the static table below.
    /// </summary>
    internal struct ResponseResultRelation
    {
        /// <summary>
        /// The expression body builds a new array of 24 pairs on every read, so a caller may change
        /// its copy without touching others, and repeated reads allocate each time. Two codes,
        /// INTERNAL_SERVER_ERROR and INTERNAL_SERVER_ERR, both map to InternalServerError, so a
        /// lookup from enum back to string is not unique and returns whichever pair it meets first.
        /// NOT_AUTHORIZED and UN_AUTHORIZED map to separate members, NotAuthorized and
        /// UnAuthorized.
        /// </summary>
        internal static KeyValuePair<string, ResponseResult>[] ResponseResultPairs
            => new[]
            {
                new KeyValuePair<string, ResponseResult>("OK", ResponseResult.Ok),
                new KeyValuePair<string, ResponseResult>("NOT_AUTHORIZED", ResponseResult.NotAuthorized),
                new KeyValuePair<string, ResponseResult>("DEVICES_EXCEED", ResponseResult.DevicesExceed),
                new KeyValuePair<string, ResponseResult>("SESSIONS_EXCEED", ResponseResult.SessionsExceed),
                new KeyValuePair<string, ResponseResult>("NOT_FOUND", ResponseResult.NotFound),
                new KeyValuePair<string, ResponseResult>("INVALID", ResponseResult.Invalid),
                new KeyValuePair<string, ResponseResult>("FORBIDDEN", ResponseResult.Forbidden),
                new KeyValuePair<string, ResponseResult>("SERVER_UNAVAILABLE", ResponseResult.ServerUnavailable),
                new KeyValuePair<string, ResponseResult>("TRAFFIC_EXCEED", ResponseResult.TrafficExceed),
                new KeyValuePair<string, ResponseResult>("INTERNAL_SERVER_ERROR", ResponseResult.InternalServerError),
                new KeyValuePair<string, ResponseResult>("INTERNAL_SERVER_ERR", ResponseResult.InternalServerError),
                new KeyValuePair<string, ResponseResult>("UNLIMITED", ResponseResult.Unlimited),
                new KeyValuePair<string, ResponseResult>("USER_SUSPENDED", ResponseResult.UserSuspended),
                new KeyValuePair<string, ResponseResult>("BAD_REQUEST", ResponseResult.BadRequest),
                new KeyValuePair<string, ResponseResult>("OAUTH_ERROR", ResponseResult.OauthError),
                new KeyValuePair<string, ResponseResult>("REQUEST_LIMIT_EXCEED", ResponseResult.RequestLimitExceed),
                new KeyValuePair<string, ResponseResult>("CARRIER_DISABLED", ResponseResult.CarrierDisabled),
                new KeyValuePair<string, ResponseResult>("AUTH_FAILED", ResponseResult.AuthFailed),
                new KeyValuePair<string, ResponseResult>("INVALID_DEVICE_ID", ResponseResult.InvalidDeviceId),
                new KeyValuePair<string, ResponseResult>("FEATURE_NOT_FOUND", ResponseResult.FeatureNotFound),
                new KeyValuePair<string, ResponseResult>("UNSUPPORTED_VERSION", ResponseResult.UnsupportedVersion),
                new KeyValuePair<string, ResponseResult>("SESSION_TRAFFIC_EXCEED", ResponseResult.SessionTrafficExceed),
                new KeyValuePair<string, ResponseResult>("SESSION_NT_FOUND", ResponseResult.SessionNotFound),
                new KeyValuePair<string, ResponseResult>("UN_AUTHORIZED", ResponseResult.UnAuthorized),
            };
    }
}
