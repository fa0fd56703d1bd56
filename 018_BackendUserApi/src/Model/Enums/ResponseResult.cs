// ReSharper disable MemberCanBePrivate.Global

namespace Backend.UserApi.Model.Enums
{
    /// <summary>
    /// This used to determine connection fatal errors obtained from requests.
    /// Remember that in a bizarre case, the request could be successful
    /// (Ok state in the response) but the body could be a content of error page
    /// so the response result is the main thing to determine the succeding
    /// of the request.
    /// </summary>
    public enum ResponseResult
    {
        /// <summary>
        /// Default value before any result is known; it is not the same as a failure.
        /// </summary>
        None                = 0x00,
        
        Ok                  = 0x01,
        
        /// <summary>
        /// General failure for cases no more specific member covers.
        /// </summary>
        Error               = 0x02,
        
        NotAuthorized       = 0x03,
        
        DevicesExceed       = 0x04,
        
        /// <summary>
        /// Produced on the client side when no reply comes back; it has no string in
        /// ResponseResultConstant.
        /// </summary>
        NotResponding       = 0x05,
        
        NotFound            = 0x06,
        
        Invalid             = 0x07,
        
        Forbidden           = 0x08,
        
        ServerUnavailable   = 0x09, 
        
        SessionsExceed      = 0x0a,
        
        TrafficExceed       = 0x0b,
        
        InternalServerError = 0x0c,
        
        Unlimited           = 0x0d,
        
        UserSuspended       = 0x0e,
        
        BadRequest          = 0x0f,
        
        OauthError          = 0x10,

        RequestLimitExceed = 0x11,

        CarrierDisabled = 0x12,
        
        AuthFailed         = 0x13,
        
        InvalidDeviceId         = 0x14,
        
        FeatureNotFound = 0x15,

        UnsupportedVersion = 0x16,

        SessionTrafficExceed = 0x17,
        
        SessionNotFound = 0x18,

        UnAuthorized = 0x19,

        /// <summary>
        /// This member and the ones after it are set by the client from transport faults, not
        /// parsed from service results.
        /// </summary>
        RequestTimeout = 0x1a,
        
        TransportError = 0x1b,
        
        NoInternetConnection = 0x1c,
        
        ServerNotAnswering = 0x1d,
    }
}
