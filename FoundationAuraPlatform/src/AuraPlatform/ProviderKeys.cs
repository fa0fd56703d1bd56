namespace Foundation.AuraPlatform
{
    /// <summary>
    /// Keys of the values the platform clients read from the value provider catalog.
    /// </summary>
    internal static class ProviderKeys
    {
        /// <summary>
        /// The signed-in user's access token (<see cref="Foundation.Auth.IAuthToken"/>).
        /// </summary>
        public const string AuthToken = "AuthToken";
    }
}
