namespace Suite.Service.Account.Auth
{
    /// <summary>
    /// Provides methods for converting to and from full user alias with environment.
    /// </summary>
    internal interface ISuiteUserAliasProcessor
    {
        /// <summary>
        /// Extracts environment from user alias.
        /// </summary>
        /// <param name="userAlias">User alias.</param>
        /// <returns>Environment.</returns>
        string ExtractEnvironment(ref string userAlias);

        /// <summary>
        /// Gets the full user alias including environment.
        /// </summary>
        /// <param name="environment">Environment in which the user was defined.</param>
        /// <param name="userAlias">User alias.</param>
        /// <returns>Full user alias.</returns>
        string GetFullUserAlias(string environment, string userAlias);
    }
}
