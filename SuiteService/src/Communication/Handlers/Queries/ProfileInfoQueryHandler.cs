/*
 * Answers a profile info query by passing the caller's client identity and the access token
 * carried in the query to the profile service. It then wraps the returned info in a response.
 */
using System.Security;
using System.Threading.Tasks;
using Foundation.Rpc.Server;
using Foundation.Annotations;
using Suite.Common.Communication;
using Suite.Service.Account;
using Foundation.Rpc;
using Suite.Common.Communication.Queries;

namespace Suite.Service.Communication.Handlers.Queries
{
    internal sealed class ProfileInfoQueryHandler : Handler<Query, ProfileInfoQuery>, IQueryHandler
    {
        private readonly IProfileInfoService _profileService;

        public ProfileInfoQueryHandler(IProfileInfoService profileService)
            : base()
        {
            _profileService = Check.NotNull(profileService, nameof(profileService));
        }

        public async Task<Response> HandleAsync(Query query, ICallerIdentity callerIdentity)
        {
            // AsHandleable gives the typed ProfileInfoQuery, whose AccessToken is handed to the
            // service.
            var command = AsHandleable(query);
            var profileInfo = await _profileService.GetProfileInfo(callerIdentity.ToClientIdentity(), command.AccessToken).ConfigureAwait(false);
            return new ProfileInfoResponse(profileInfo);
        }
    }    
}
