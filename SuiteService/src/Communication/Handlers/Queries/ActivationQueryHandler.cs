/*
 * Answers an activation query by running the backend call on a worker thread. With no password it
 * activates by email, and otherwise by shared license with email and password. If activation
 * fails, it asks the backend for its last error text and returns the result flag and that text
 * together.
 */
namespace Suite.Service.Communication.Handlers.Queries
{
    using System;
    using System.Threading.Tasks;
    using Suite.Common.Account;
    using Suite.Common.Communication.Queries;
    using Foundation.Annotations;
    using Foundation.AuraPlatform.Auth;
    using Foundation.AuraPlatform.Auth.Elite;
    using Foundation.Rpc;
    using Foundation.Rpc.Server;

    internal class ActivationQueryHandler : Handler<Query, ActivationQuery>, IQueryHandler
    {
        private readonly IEliteBackend _eliteBackend;

        public ActivationQueryHandler(IEliteBackend eliteBackend)
        {
            _eliteBackend = Check.NotNull(eliteBackend, nameof(eliteBackend));
        }

        public async Task<Response> HandleAsync(Query query, ICallerIdentity callerIdentity)
        {
            var activationQuery = AsHandleable(query);

            // A null or empty password selects email activation. Task.Run keeps the synchronous
            // backend calls off the calling thread.
            var result = string.IsNullOrEmpty(activationQuery.Password)
                ? await Task.Run(() => _eliteBackend.ActivateByEmail(activationQuery.Email)).ConfigureAwait(false)
                : await Task.Run(() => _eliteBackend.ActivateBySharedLicense(
                        activationQuery.Email,
                        activationQuery.Password))
                    .ConfigureAwait(false);

            var error = string.Empty;

            if (!result)
            {
                // Fetched only when activation fails; on success the response carries an empty
                // error string.
                error = await Task.Run(() => _eliteBackend.LastErrorDescription()).ConfigureAwait(false);
            }

            return new ActivationResponse(new ActivationResult(result, error));
        }
    }
}
