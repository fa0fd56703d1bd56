/*
 * Returns the caller's authentication state, fetched from the auth service for the client identity
 * derived from the RPC caller. An AuthApiException from the service becomes a fault exception
 * carrying an AuthFault, so the client gets a typed fault rather than the raw exception.
 */
namespace Suite.Service.Communication.Handlers.Queries
{
    using System;
    using System.Threading.Tasks;
    using Suite.Common.Communication.Faults;
    using Suite.Common.Communication.Queries;
    using Suite.Service.Account.Auth;
    using Foundation.Annotations;
    using Foundation.Auth;
    using Foundation.Rpc;
    using Foundation.Rpc.Server;

    internal sealed class AuthStateQueryHandler : Handler<Query, AuthStateQuery>, IQueryHandler
    {
        private readonly ISuiteAuthService _authService;

        public AuthStateQueryHandler(ISuiteAuthService authService)
        {
            _authService = Check.NotNull(authService, nameof(authService));
        }

        public async Task<Response> HandleAsync(Query query, ICallerIdentity callerIdentity)
        {
            try
            {
                var authState = await _authService.GetAuthStateAsync(callerIdentity.ToClientIdentity()).ConfigureAwait(false);

                return new AuthStateResponse(authState);
            }
            catch (AuthApiException e)
            {
                // Only AuthApiException is translated, and its message becomes the fault text; any
                // other exception propagates unchanged.
                throw FaultFactory.CreateFaultException(nameof(AuthStateQueryHandler), e.Message, new AuthFault());
            }
        }
    }
}
