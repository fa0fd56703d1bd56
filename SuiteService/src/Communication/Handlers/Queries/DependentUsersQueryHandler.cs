/*
 * Fetches the dependent users for the subscription named in the query, authorized by the query's
 * access token. It returns them together with the dependent limit reported by the service.
 * Exceptions of any type are logged and rethrown as they are.
 */
namespace Suite.Service.Communication.Handlers.Queries
{
    using System;
    using System.Threading.Tasks;
    using Suite.Common.Communication.Queries;
    using Suite.Service.Account;
    using Foundation.Annotations;
    using Foundation.Diagnostics.NLog;
    using Foundation.Rpc;
    using Foundation.Rpc.Server;

    internal sealed class DependentUsersQueryHandler : Handler<Query, DependentUsersQuery>, IQueryHandler
    {
        private readonly IDependentUserService _dependentUsersService;

        public DependentUsersQueryHandler(IDependentUserService dependentUsersService)
        {
            _dependentUsersService = Check.NotNull(dependentUsersService, nameof(dependentUsersService));
        }

        public async Task<Response> HandleAsync(Query query, ICallerIdentity callerIdentity)
        {
            var dependentUsersQuery = AsHandleable(query);

            try
            {
                // Both tuple elements go into the response, unlike the single-profile handler,
                // which drops the second.
                var (dependentUsers, dependentLimit) = await _dependentUsersService
                    .GetDependentUsersAsync(dependentUsersQuery.AccessToken, dependentUsersQuery.Subscription)
                    .ConfigureAwait(false);

                return new DependentUsersResponse(dependentUsers, dependentLimit);
            }
            catch (Exception e)
            {
                // The bare throw below, rather than throw e, lets the rethrown exception keep its
                // original stack trace for the caller.
                Log.Error(e, e.Message);

                throw;
            }
        }
    }
}
