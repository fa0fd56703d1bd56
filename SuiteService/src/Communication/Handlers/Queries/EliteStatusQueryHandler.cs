/*
 * Reports the current elite account status. HandleAsync queries the backend on the thread pool.
 * When the returned success flag is true, it flattens the status and its tokens into an
 * EliteStatusInfo. A null tuple or a false flag yields EliteStatusInfo.Empty. Apart from the
 * backend call, the mapping is the same as in the delete-account handler.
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
    internal sealed class EliteStatusQueryHandler : Handler<Query, EliteStatusQuery>, IQueryHandler
    {
        public EliteStatusQueryHandler(IEliteBackend eliteBackend)
        {
            _eliteBackend = Check.NotNull(eliteBackend, nameof(eliteBackend));
        }

        public async Task<Response> HandleAsync(Query query, ICallerIdentity callerIdentity)
        {
            // Ensure longer running tasks won't affect the caller and vice versa
            var result = await Task.Run(GetElitestatus);

            // The gate is the success flag alone. For example, a null tuple and (false, status)
            // both fall through to the empty response.
            if (result?.Item1 == true)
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

        private Tuple<bool, EliteStatus> GetElitestatus() => _eliteBackend.Status();

        private readonly IEliteBackend _eliteBackend;
    }
}
