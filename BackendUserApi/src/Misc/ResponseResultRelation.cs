/*
 * Holds the lookup table that turns the backend's textual result codes into ResponseResult values
 * for the response mappers. The table is an ordered array rather than a dictionary, so it can list
 * several spellings for one value. ParseResponseResult scans it in order with case-insensitive
 * comparison and takes the first entry whose key matches. Empty or unmatched codes become None
 * there.
 */
using System.Collections.Generic;

using Backend.UserApi.Model.Enums;

namespace Backend.UserApi.Misc
{
  /// <summary>
  /// Has no instance state; only the static table is used.
  /// </summary>
  internal struct ResponseResultRelation
  {
    /// <summary>
    /// Each read builds and returns a new array, so changes a caller makes to the array do not
    /// reach later reads.
    /// </summary>
    internal static KeyValuePair<string, ResponseResult>[] ResponseResultPairs
    {
      get
      {
        // Several codes share a value: UNAUTHORIZED and NOT_AUTHORIZED both give NotAuthorized,
        // which sends ResponseMapper down its error path. TOO_MANY_REQUESTS, TOOMANYREQUESTS,
        // TOO_MANYREQUESTS and TOOMANY_REQUESTS all give TooManyRequests. UNLIMITED is the code
        // RemainingTrafficResponseMapper relies on. Because the lookup stops at the first matching
        // key, an earlier entry wins over a later one with the same key, so place new codes with
        // that in mind. Example: "Forbidden" matches FORBIDDEN and yields
        // ResponseResult.Forbidden.
        return new[]
        {
          new KeyValuePair<string, ResponseResult>("OK", ResponseResult.Ok),
          new KeyValuePair<string, ResponseResult>("NOT_AUTHORIZED", ResponseResult.NotAuthorized),
          new KeyValuePair<string, ResponseResult>("DEVICES_EXCEED", ResponseResult.DevicesExceeded),
          new KeyValuePair<string, ResponseResult>("SESSIONS_EXCEED", ResponseResult.SessionsExceed),
          new KeyValuePair<string, ResponseResult>("ERROR", ResponseResult.Error),
          new KeyValuePair<string, ResponseResult>("NOT_FOUND", ResponseResult.NotFound),
          new KeyValuePair<string, ResponseResult>("USER_ALREADY_EXISTS", ResponseResult.UserAlreadyExists),
          new KeyValuePair<string, ResponseResult>("LICENSE_NOT_FOUND", ResponseResult.LicenseNotFound),
          new KeyValuePair<string, ResponseResult>("USER_ALREADY_DISABLED", ResponseResult.UserAlreadyDisabled),
          new KeyValuePair<string, ResponseResult>("INVALID_PARAMS", ResponseResult.InvalidParams),
          new KeyValuePair<string, ResponseResult>("CARRIER_NOT_FOUND", ResponseResult.CarrierNotFound),
          new KeyValuePair<string, ResponseResult>("PROCESSING_ERROR", ResponseResult.ProcessingError),
          new KeyValuePair<string, ResponseResult>("EXPIRED", ResponseResult.Expired),
          new KeyValuePair<string, ResponseResult>("INVALID", ResponseResult.Invalid),
          new KeyValuePair<string, ResponseResult>("FORBIDDEN", ResponseResult.Forbidden),
          new KeyValuePair<string, ResponseResult>("SERVER_UNAVAILABLE", ResponseResult.ServerUnavailable),
          new KeyValuePair<string, ResponseResult>("TRAFFIC_EXCEED", ResponseResult.TrafficExceed),
          new KeyValuePair<string, ResponseResult>("INTERVAL_TOO_LONG", ResponseResult.IntervalTooLong),
          new KeyValuePair<string, ResponseResult>("INTERVAL_INVALID", ResponseResult.IntervalInvalid),
          new KeyValuePair<string, ResponseResult>("LICENSE_EDIT_DISABLED", ResponseResult.LicenseEditDisabled),
          new KeyValuePair<string, ResponseResult>("EMAIL_NOT_SET", ResponseResult.EmailNotSet),
          new KeyValuePair<string, ResponseResult>("EMAIL_NOT_ENABLED", ResponseResult.EmailNotEnabled),
          new KeyValuePair<string, ResponseResult>("INTERNAL_SERVER_ERROR", ResponseResult.InternalServerError),
          new KeyValuePair<string, ResponseResult>("UNLIMITED", ResponseResult.Unlimited),
          new KeyValuePair<string, ResponseResult>("SERVER_NOT_FOUND", ResponseResult.ServerNotFound),
          new KeyValuePair<string, ResponseResult>("INVALID_PURCHASE", ResponseResult.InvalidPurchase),
          new KeyValuePair<string, ResponseResult>("USER_SUSPENDED", ResponseResult.UserSuspended),
          new KeyValuePair<string, ResponseResult>("BAD_REQUEST", ResponseResult.BadRequest),
          new KeyValuePair<string, ResponseResult>("CHECKING", ResponseResult.Checking),
          new KeyValuePair<string, ResponseResult>("OAUTH_ERROR", ResponseResult.OauthError),
          new KeyValuePair<string, ResponseResult>("UNAUTHORIZED", ResponseResult.NotAuthorized),
          new KeyValuePair<string, ResponseResult>("TRAFFIC_EXCEED", ResponseResult.TrafficExceeded),
          new KeyValuePair<string, ResponseResult>("TOO_MANY_REQUESTS", ResponseResult.TooManyRequests),
          new KeyValuePair<string, ResponseResult>("TOOMANYREQUESTS", ResponseResult.TooManyRequests),
          new KeyValuePair<string, ResponseResult>("TOO_MANYREQUESTS", ResponseResult.TooManyRequests),
          new KeyValuePair<string, ResponseResult>("TOOMANY_REQUESTS", ResponseResult.TooManyRequests)
        };
      }
    }
  }
}
