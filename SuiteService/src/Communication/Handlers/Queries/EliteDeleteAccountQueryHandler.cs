/*
 * Deletes the account through the injected elite backend and answers with an EliteStatusResponse.
 * HandleAsync runs the backend call on the thread pool, awaits the (success, status) tuple, and
 * copies the status and its tokens into an EliteStatusInfo. Any other outcome yields
 * EliteStatusInfo.Empty. The query and caller identity are not read.
 */
using Foundation.Annotations;
using Foundation.AuraPlatform.Auth.Elite;
using Foundation.Rpc;
using Foundation.Rpc.Server;
using Suite.Common.Account;
using Suite.Common.Communication.Queries;
using System;
using System.Threading.Tasks;

namespace Suite.Service.Communication.Handlers.Queries
{
    internal sealed class EliteDeleteAccountQueryHandler : Handler<Query, EliteDeleteAccountQuery>, IQueryHandler
    {
        public EliteDeleteAccountQueryHandler(IEliteBackend eliteBackend)
        {
            _eliteBackend = Check.NotNull(eliteBackend, nameof(eliteBackend));
        }

        public async Task<Response> HandleAsync(Query query, ICallerIdentity callerIdentity)
        {
            // Ensure longer running tasks won't affect the caller and vice versa
            var result = await Task.Run(GetElitedeleteAccount);

            // Both a true success flag and a non-null status are required. A null tuple makes the
            // null-conditional produce null, which does not equal true, so it also falls through
            // to the empty response.
            if (result?.Item1 == true && result.Item2 is not null)
                return new EliteStatusResponse(new EliteStatusInfo
                {
                    DevMax = result.Item2.DevMax,
                    DevMaxPremium = result.Item2.DevMaxPremium,
                    DevMaxUsed = result.Item2.DevMaxUsed,
                    IsAnonymous = result.Item2.IsAnonymous,
                    Login = result.Item2.Login,
                    JWT = result.Item2.Tokens.JWT,
                    EliteToken = result.Item2.Tokens.EliteToken,
                    JWTRefresh = result.Item2.Tokens.JWTRefresh,
                });

            return new EliteStatusResponse(EliteStatusInfo.Empty);
        }

        private Tuple<bool, EliteStatus> GetElitedeleteAccount() => _eliteBackend.DeleteAccount();

        private readonly IEliteBackend _eliteBackend;
    }
}
