namespace Suite.Service.Account.Auth
{
    /// <summary>
    /// Creates auth session object.
    /// </summary>
    internal interface ISuiteAuthSessionFactory
    {
        /// <summary>
        /// Creates auth session with specified caller identity.
        /// </summary>
        SuiteAuthSession Create(ClientIdentity callerIdentity);
    }
}
