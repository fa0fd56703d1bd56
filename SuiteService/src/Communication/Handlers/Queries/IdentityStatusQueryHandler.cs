/*
 * Answers identity queries in one of two modes, chosen by the query's IsEnroll flag. One mode
 * enrolls a person by first name, last name and email, and the other reads the current identity
 * status. Both paths run the backend call on the thread pool and turn its (bool, string) tuple
 * into an IdentityStatus. When the backend returns null, they fall back to an empty string and
 * false.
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
    internal sealed class IdentityStatusQueryHandler : Handler<Query, IdentityStatusQuery>, IQueryHandler
    {
        public IdentityStatusQueryHandler(IEliteBackend eliteBackend)
        {
            _eliteBackend = Check.NotNull(eliteBackend, nameof(eliteBackend));
        }

        public async Task<Response> HandleAsync(Query query, ICallerIdentity callerIdentity)
        {
            // AsHandleable gives the typed query, so its enrollment fields can be read.
            IdentityStatusQuery identitystatusQuery = AsHandleable(query);

            if (identitystatusQuery.IsEnroll)
            {
                var result = await Task.Run(() => GetidentityEnroll(identitystatusQuery));
                if (result != null)
                    return new IdentityStatusResponse(new IdentityStatus(result.Item2, result.Item1));
                return new IdentityStatusResponse(new IdentityStatus(string.Empty, false));
            }

            // Ensure longer running tasks won't affect the caller and vice versa
            var result2 = await Task.Run(GetidentityStatus);

            if (result2 != null)
                return new IdentityStatusResponse(new IdentityStatus(result2.Item2, result2.Item1));
            return new IdentityStatusResponse(new IdentityStatus(string.Empty, false));
        }

        private Tuple<bool, string> GetidentityEnroll(IdentityStatusQuery identitystatusQuery) => _eliteBackend.IdentityEnroll(identitystatusQuery.FirstName, identitystatusQuery.LastName, identitystatusQuery.Email);
        private Tuple<bool, string> GetidentityStatus() => _eliteBackend.IdentityStatus();

        private readonly IEliteBackend _eliteBackend;
    }
}
