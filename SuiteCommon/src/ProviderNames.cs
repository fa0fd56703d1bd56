namespace Suite.Common
{
    /// <summary>
    /// Keys of the values the suite reads from the value provider catalog.
    /// </summary>
    internal static class ProviderNames
    {
        /// <summary>
        /// The signed-in user's access token (<see cref="Foundation.Auth.IAuthToken"/>), as the
        /// service and the client register it.
        /// </summary>
        public const string AuthToken = "AuthToken";
    }
}
