namespace Suite.Service.Account.Auth
{
    /// <summary>
    /// Enumerates reasons for refreshing auth session.
    /// </summary>
    public enum RefreshAuthSessionTriggerReason
    {
        /// <summary>
        /// PC resumed from sleep mode.
        /// </summary>
        ResumeFromSleep = 0,

        /// <summary>
        /// Access got an Unauthorized Response.
        /// </summary>
        UnauthorizedResponse = 1,

        /// <summary>
        /// Periodic check if auth token expired.
        /// </summary>
        ExpirationCheck = 2,
    }
}
