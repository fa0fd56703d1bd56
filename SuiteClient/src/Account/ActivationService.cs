namespace Suite.Client.Account
{
    using System;
    using System.Globalization;
    using System.ServiceModel;
    using System.Threading.Tasks;
    using Foundation.Annotations;
    using Foundation.Rpc.Client;
    using global::NLog;
    using Suite.Common.Account;
    using Suite.Common.Communication.Queries;

    /// <summary>
    /// Represents an activation service.
    /// </summary>
    internal sealed class ActivationService :
        IActivationService
    {
        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

        private IServiceManagement _serviceManagement;

        /// <summary>
        /// Initializes a new instance of the <see cref="ActivationService" /> class.
        /// </summary>
        /// <param name="serviceManagement">The service management.</param>
        public ActivationService(IServiceManagement serviceManagement)
        {
            // Kept because every activation call goes through it with no null check of its own.
            _serviceManagement = Check.NotNull(serviceManagement, nameof(serviceManagement));
        }

        /// <summary>
        /// Tries to activate the account.
        /// </summary>
        /// <param name="email">The email.</param>
        /// <param name="password">The password.</param>
        /// <returns>The <see cref="ActivationResult"/>.</returns>
        public async Task<ActivationResult> ActivateAccount(
            string email,
            string password = null)
        {
            try
            {
                // Only the Result of the response goes back to the caller; any other response
                // fields are dropped.
                return (await _serviceManagement.RequestAsync<ActivationResponse>(
                    new ActivationQuery(email, password))
                    .ConfigureAwait(continueOnCapturedContext: false)).Result;
            }
            catch (ServiceCommunicationException exception)
            {
                // Logged at Trace with only the query name, so the credentials in the query never
                // reach the log.
                Logger.Trace(
                    exception,
                    CultureInfo.InvariantCulture,
                    "Failed to send query: ActivationQuery");

                // Callers see a communication failure as an authorization error, so they must
                // catch AuthorizationException rather than the transport exception; the original
                // stays as the inner exception.
                throw new AuthorizationException("Service communication error.", exception);
            }
        }
    }
}
