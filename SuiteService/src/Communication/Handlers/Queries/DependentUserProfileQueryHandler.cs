/*
 * Looks up one dependent user's profile through the dependent-user service, using the access token
 * and dependent user id carried in the query, and wraps it in a response. Any failure is logged
 * and rethrown unchanged, so the RPC layer still sees the original exception.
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

    internal sealed class DependentUserProfileQueryHandler : Handler<Query, DependentUserProfileQuery>, IQueryHandler
    {
        private readonly IDependentUserService _dependentUsersService;

        public DependentUserProfileQueryHandler(IDependentUserService dependentUsersService)
        {
            _dependentUsersService = Check.NotNull(dependentUsersService, nameof(dependentUsersService));
        }

        public async Task<Response> HandleAsync(Query query, ICallerIdentity callerIdentity)
        {
            var dependentUserProfileQuery = AsHandleable(query);

            try
            {
                // The service returns a pair; only the profile is used and the second element is
                // discarded.
                var (dependentUserProfile, _) = await _dependentUsersService
                    .GetDependentUserProfileAsync(
                        dependentUserProfileQuery.AccessToken,
                        dependentUserProfileQuery.DependentUserId)
                    .ConfigureAwait(false);

                return new DependentUserProfileResponse(dependentUserProfile);
            }
            catch (Exception e)
            {
                // Logs with the exception attached, and the bare throw below keeps the original
                // stack trace.
                Log.Error(e, e.Message);

                throw;
            }
        }
    }
}
